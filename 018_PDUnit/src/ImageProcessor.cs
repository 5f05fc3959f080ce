using SkiaSharp;
using Xamarin.Forms;

namespace PDUnit
{
    /// <summary>
    /// Resizes pictures for previews: the platform's IImageProcessor when one is registered,
    /// otherwise SkiaSharp's.
    /// </summary>
    public class ImageProcessor : IImageProcessor
    {
        private static readonly ImageProcessor Skia = new ImageProcessor();

        public static IImageProcessor Interface
        {
            get
            {
                try
                {
                    return DependencyService.Get<IImageProcessor>() ?? Skia;
                }
                catch
                {
                    return Skia;
                }
            }
        }

        /// <summary>
        /// Scales to the given height, keeping the aspect ratio, as JPEG.
        /// </summary>
        public byte[] ResizeImage(byte[] imageData, float height)
        {
            using (var source = SKBitmap.Decode(imageData))
            {
                var width = (int)(source.Width * height / source.Height);
                using (var resized = source.Resize(new SKImageInfo(width, (int)height), SKFilterQuality.Medium))
                using (var image = SKImage.FromBitmap(resized))
                using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 90))
                    return data.ToArray();
            }
        }
    }
}
