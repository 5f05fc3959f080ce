/*
 * A read-only image with integer width and height, and a color lookup by two indices.
 */
namespace JalvaRel.Engine.Abstractions
{
    public interface IReadOnlyBitmap
    {
        int Width { get; }
        int Height { get; }
        IColor GetPixel(int i, int i1);
    }
}
