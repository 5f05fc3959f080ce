namespace JalvaRel.Engine.Abstractions
{
    /// <summary>
    /// Size of the view a camera controller turns pointer moves into rotations for.
    /// </summary>
    public interface IViewport
    {
        double GetWidth();
        double GetHeight();
    }
}
