namespace JalvaRel.Data.I3
{
    /// <summary>
    /// An acoustic channel of an I3 device; its points are I3IPoint.
    /// </summary>
    public class I3Channel : AcousticChannel
    {
    }
}
