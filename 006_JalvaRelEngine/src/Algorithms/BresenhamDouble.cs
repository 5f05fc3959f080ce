/*
 * For thickness above 1, uses the same Bresenham stepping but plots each pixel and its right
 * neighbour in the line color and the pixel at x+2 in ClearColor1, which is black. Thickness 1 or
 * less goes to the plain Bresenham in Core. The stroke always spreads to the right of the path,
 * whatever the line's direction.
 */
using JalvaRel.Engine.Abstractions;
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Algorithms
{
	public class BresenhamDouble : ILineDrawingAlgorithm
	{
		Color32 ClearColor { get; } = Color.FromArgb(255, 76, 76, 76).ToColor32();

		Color32 ClearColor1 { get; set; } = Colors.Black.ToColor32();

		Bresenham Core = new Bresenham();

		public void DrawLine(Vector2 begin, Vector2 end, IBufferedBitmap bitmap, Color32 c, int thickness)
		{
			if (thickness > 1)
			{
				int x = (int)begin.X;
				int y = (int)begin.Y;
				int x1 = (int)end.X;
				int y1 = (int)end.Y;
				int dx = System.Math.Abs(x1 - x);
				int dy = System.Math.Abs(y1 - y);
				int sx = x < x1 ? 1 : -1;
				int sy = y < y1 ? 1 : -1;
				int err = dx - dy;

				bitmap.DrawPoint(x, y, c);
				bitmap.DrawPoint(x + 1, y, c);
				// Every step repeats this three-pixel pattern, so the dark pixel runs along the
				// right edge.
				bitmap.DrawPoint(x + 2, y, ClearColor1);

				while (x != x1 || y != y1)
				{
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
					bitmap.DrawPoint(x + 1, y, c);
					bitmap.DrawPoint(x + 2, y, ClearColor1);
				}
				return;
			}

			Core.DrawLine(begin, end, bitmap, c, thickness);
		}
	}
}
