/*
 * Keeps a 32-bit pixel buffer like BufferedBitmapBase, but writes each pixel in B, G, R, A byte
 * order. The constructor sizes the buffer, DrawPoint and Clear swap red and blue on every write,
 * and Present is the hook a subclass overrides to show the buffer.
 */
using System.Runtime.CompilerServices;
using JalvaRel.Engine.Abstractions;
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine
{
    public class BufferedBitmapBaseBgra : IBufferedBitmap
    {
        /// <summary>
        /// Holds PixelWidth * PixelHeight * 4 bytes, row by row; its size is fixed at construction.
        /// </summary>
        private readonly byte[] _backBuffer;
        public byte[] BackBuffer => _backBuffer;
        
        public float AspectRatio { get; }
        public int PixelWidth { get; }
        public int PixelHeight { get; }

        public BufferedBitmapBaseBgra(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            AspectRatio = (float) PixelWidth / PixelHeight;
            _backBuffer = new byte[PixelWidth * PixelHeight * 4];
        }
        
        // Writes the given pixel into the bitmap
        public void DrawPoint(int x, int y, Color32 color)
        {
            // Points outside the bitmap are ignored without an error.
            if (x < 0 || y < 0 || x >= PixelWidth || y >= PixelHeight)
                return;
            
            // Row-major offset: with width 640, the point (3, 2) begins at byte 5132.
            var pixelOffset = (x + y * PixelWidth) * 4;
            // Blue goes first and red third, the reverse of BufferedBitmapBase.
            BackBuffer[pixelOffset] = color.B;
            BackBuffer[pixelOffset + 1] = color.G;
            BackBuffer[pixelOffset + 2] = color.R;
            BackBuffer[pixelOffset + 3] = color.A;
        }
        public void Clear(Color32 color)
        {
            // Walks pixel by pixel and writes the same BGRA bytes everywhere.
            for (var i = 0; i < _backBuffer.Length; i += 4)
            {
                BackBuffer[i] = color.B;
                BackBuffer[i + 1] = color.G;
                BackBuffer[i + 2] = color.R;
                BackBuffer[i + 3] = color.A;
            }
        }
        /// <summary>
        /// Empty here; a subclass overrides it to show the buffer.
        /// </summary>
        public virtual void Present() { }
    }
}
