/*
 * Integer Bresenham line: truncates both endpoints to ints and plots each pixel from begin to end
 * inclusive, stepping x, y or both per iteration by the error term; thickness is ignored.
 */
using JalvaRel.Engine.Abstractions;
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Algorithms
{
    public class Bresenham : ILineDrawingAlgorithm
    {
        public void DrawLine(Vector2 begin, Vector2 end, IBufferedBitmap bitmap, Color32 c, int thickness)
        {
            int x = (int) begin.X;
            int y = (int) begin.Y;
            int x1 = (int) end.X;
            int y1 = (int) end.Y;
            int dx = System.Math.Abs(x1 - x);
            int dy = System.Math.Abs(y1 - y);
            int sx = x < x1 ? 1 : -1;
            int sy = y < y1 ? 1 : -1;
            int err = dx - dy;

            bitmap.DrawPoint(x, y, c);

            while (x != x1 || y != y1)
            {
                // Both tests use the doubled error from before the x step, e.g. dx=4, dy=2: err=2,
                // i=4 > -2 steps x, 4 < 4 fails, y stays.
                var i = err << 1;
                if (err << 1 > -dy)
                {
                    err -= dy;
                    x += sx;
                }

                if (i < dx)
                {
                    err += dx;
                    y += sy;
                }

                bitmap.DrawPoint(x, y, c);
            }
        }
    }
}
