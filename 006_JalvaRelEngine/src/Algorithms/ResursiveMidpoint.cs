/*
 * Plots the midpoint and recurses on both halves until a half is shorter than 2 units. The
 * endpoints are never plotted directly, a segment under 2 units draws nothing, and thickness is
 * ignored.
 */
using JalvaRel.Engine.Abstractions;
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Algorithms
{
    public class ResursiveMidpoint : ILineDrawingAlgorithm
    {
        public void DrawLine(Vector2 begin, Vector2 end, IBufferedBitmap bitmap, Color32 c, int thickness)
        {
            var diff = end - begin;
            if (diff.Length() < 2f) return;
            var mid = begin + diff * 0.5f;
            bitmap.DrawPoint((int)mid.X, (int)mid.Y, c);
            DrawLine(begin, mid, bitmap, c, thickness);
            DrawLine(mid, end, bitmap, c, thickness);
        }
    }
}
