/*
 * Projects a grid of colored 3D points onto a pixel buffer and paints the result. Project must run
 * before Draw. It sizes the cached Bitmap to the target, projects each non-blank item through the
 * supplied function, and bins the projected colors into a grid-sized buffer. It then stretches
 * that buffer over the pixel rectangle the projections span. Draw plots each non-transparent
 * cached pixel, and both methods swallow exceptions, keeping whatever was already written.
 */
using JalvaRel.Engine.Abstractions;
using System;

namespace JalvaRel.Engine.Math
{
    public class ColorMap
    {
        /// <summary>
        /// Alpha 0 marks an empty cell or pixel, which the stretch pass and Draw both skip.
        /// </summary>
        public static readonly Color32 Transparent = new Color32(255, 255, 255, 0);

        /// <summary>
        /// Every cell starts as a blank item, so Project ignores it until a caller fills it in and
        /// clears Blank.
        /// </summary>
        public ColorMap(int width, int heigth)
        {
            Width = width;
            Height = heigth;
            Items = new ColorMapItem[Width, Height];
            for (var x = 0; x < Width; x++)
            {
                for (var y = 0; y < Height; y++)
                {
                    Items[x, y] = new ColorMapItem();
                }
            }

            // Bitmap stays null until Project learns the target pixel size, and until then Draw
            // returns at once.
            BitmapOriginal = new Color32[Width, Height];
        }

        public bool IsDirty { get; set; }

        public Vector3 A { get; set; }

        public int Width { get; }

        public int Height { get; }

        public ColorMapItem[,] Items { get; }

        public Color32[,] Bitmap { get; private set; }

        public Color32[,] BitmapOriginal { get; private set; }

        public int PixelWidth { get; private set; }

        public int PixelHeight { get; private set; }

        /// <summary>
        /// Maps a value linearly from one range to another; for example, Scale(400, 0, 799, 0, 99)
        /// is about 49.56.
        /// </summary>
        private static float Scale(float value, float min, float max, float minScale, float maxScale)
        {
            return minScale + (value - min) / (max - min) * (maxScale - minScale);
        }

        private static float GetDistance(float x1, float y1, float x2, float y2)
        {
            return (float)System.Math.Sqrt(System.Math.Pow(x2 - x1, 2) + System.Math.Pow(y2 - y1, 2));
        }

        public void Project(Func<Vector3, Vector2> projectFunc, IBufferedBitmap bitmap)
        {
            try
            {
                // The pixel buffer is reallocated only when the target size changes; otherwise it
                // is reused and cleared below.
                if (Bitmap == null || bitmap.PixelWidth != this.PixelWidth || bitmap.PixelHeight != this.PixelHeight)
                {
                    PixelWidth = bitmap.PixelWidth;
                    PixelHeight = bitmap.PixelHeight;
                    Bitmap = new Color32[PixelWidth, PixelHeight];
                }


                for (var xx = 0; xx < PixelWidth; xx++)
                {
                    for (var yy = 0; yy < PixelHeight; yy++)
                    {
                        Bitmap[xx, yy] = Transparent;
                    }
                }



                // The projected bounding box starts inverted, so if every item is blank the
                // stretch loop below never runs.
                var minX = int.MaxValue;
                var maxX = 0;
                var minY = int.MaxValue;
                var maxY = 0;
                for (var x = 0; x < Width; x++)
                {
                    for (var y = 0; y < Height; y++)
                    {
                        BitmapOriginal[x, y] = Transparent;
                        if (Items[x, y].Blank)
                        {
                            Items[x, y].Color = Transparent;
                            continue;
                        }
                        var p = Items[x, y].Point2D = projectFunc(Items[x, y].Point);
                        minX = System.Math.Min(minX, (int)p.X);
                        maxX = System.Math.Max(maxX, (int)p.X);
                        minY = System.Math.Min(minY, (int)p.Y);
                        maxY = System.Math.Max(maxY, (int)p.Y);
                    }
                }

                for (var x = 0; x < Width; x++)
                {
                    for (var y = 0; y < Height; y++)
                    {
                        if (Items[x, y].Blank)
                        {
                            continue;
                        }
                        // Pixel coordinates are shrunk into grid indices, so with 800 pixels and
                        // 100 columns, x = 400 lands in column 49.
                        var xi = (int)Scale(Items[x, y].Point2D.X, 0, PixelWidth - 1, 0, Width - 1);
                        var yi = (int)Scale(Items[x, y].Point2D.Y, 0, PixelHeight - 1, 0, Height - 1);
                        if (xi < 0 || xi >= Width || yi < 0 || yi >= Height)
                        {
                            continue;
                        }
                        // Several items can land in one cell, and the last one in x, y order wins.
                        BitmapOriginal[xi, yi] = Items[x, y].Color;
                    }
                }

                // Each pixel inside the projected bounding box takes the color of the grid cell it
                // maps back to. This stretches the coarse buffer to full resolution, clipped to
                // the target.
                for (var x = minX; x <= maxX; x++)
                {
                    var xi = (int)Scale(x, 0, PixelWidth - 1, 0, Width - 1);
                    if (xi < 0 || xi >= Width || x < 0 || x >= PixelWidth)
                    {
                        continue;
                    }
                    for (var y = minY; y <= maxY; y++)
                    {
                        var yi = (int)Scale(y, 0, PixelHeight - 1, 0, Height - 1);
                        if (yi < 0 || yi >= Height || y < 0 || y >= PixelHeight || BitmapOriginal[xi, yi].A <= 0)
                        {
                            continue;
                        }
                        Bitmap[x, y] = BitmapOriginal[xi, yi];
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Draw copies only pixels with nonzero alpha, so the target keeps its existing content
        /// wherever the map is empty.
        /// </summary>
        public void Draw(IBufferedBitmap bitmap)
        {
            try
            {
                if (Bitmap == null)
                {
                    return;
                }
                for (var x = 0; x < PixelWidth; x++)
                {
                    for (var y = 0; y < PixelHeight; y++)
                    {
                        if (Bitmap[x, y] == null || Bitmap[x, y].A == 0)
                        {
                            continue;
                        }
                        bitmap.DrawPoint(x, y, Bitmap[x, y]);
                    }
                }
            }
            catch { }
        }
    }
}
