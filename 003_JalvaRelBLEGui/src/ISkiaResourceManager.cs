using SkiaSharp;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// Loads images (a file, an asset or a drawable) for SkiaSharp drawing.
    /// </summary>
    public interface ISkiaResourceManager
    {
        SKData LoadImageDataAsync(string resource);
        SKImage DecodeImageAsync(string resource);
    }
}
