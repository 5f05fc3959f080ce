/*
 * Bresenham stepping as in the plain line, but for thickness above 1 each step plots the pixel and
 * its right neighbour in the line color, plus a pixel at x+2 in the constructor's color when
 * thickness exceeds 2, otherwise in the line color. Thickness 1 or less goes to Core.
 */
using JalvaRel.Engine.Abstractions;
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Algorithms
{
	public class BresenhamDoubleMonocolor : ILineDrawingAlgorithm
	{
		Color32 AdditionalColor { get; set; } = Colors.Black.ToColor32();

		Bresenham Core = new Bresenham();


		/// <summary>
		/// The color passed here replaces the black default.
		/// </summary>
		public BresenhamDoubleMonocolor(Color c)
		{
			AdditionalColor = c.ToColor32();
		}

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
				// The starting point's third pixel takes AdditionalColor even when thickness is
				// exactly 2.
				bitmap.DrawPoint(x + 2, y, AdditionalColor);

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
					if (thickness > 2)
						bitmap.DrawPoint(x + 2, y, AdditionalColor);
					else
						bitmap.DrawPoint(x + 2, y, c);
				}

				return;
			}

			Core.DrawLine(begin, end, bitmap, c, thickness);


		}
	}
}
