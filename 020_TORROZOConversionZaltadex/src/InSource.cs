namespace TORROZO.Conversion.Zaltadex
{
    /// <summary>
    /// Signal source byte of the pattern records: 1 = the measured equipment.
    /// </summary>
    public enum InSource : byte
    {
        INTERNAL = 1
    }
}
