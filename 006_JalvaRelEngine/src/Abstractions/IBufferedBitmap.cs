/*
 * Drawing target with pixel size, aspect ratio, per-pixel writes, clearing and presenting.
 */
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Abstractions
{
    public interface IBufferedBitmap
    {
        float AspectRatio { get; }

        int PixelWidth { get; }
        int PixelHeight { get; }

        void DrawPoint(int x, int y, Color32 color);
        void Clear(Color32 color);
        void Present();
    }
}
