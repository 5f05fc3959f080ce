/*
 * Rasterizes a segment onto a bitmap in one color and thickness.
 */
using JalvaRel.Engine.Abstractions;
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Algorithms
{
    public interface ILineDrawingAlgorithm
    {
        void DrawLine(Vector2 begin, Vector2 end, IBufferedBitmap bitmap, Color32 c, int thickness);
    }
}
