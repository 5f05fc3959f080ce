// Stands in for the namespace OxyPlot.Xamarin.Forms.Skia, which 003's Utils.cs and ViBlockMath.cs name in a
// using line and take nothing from: an internal type makes the namespace exist.
namespace OxyPlot.Xamarin.Forms.Skia
{
    internal static class SkiaNamespace
    {
    }
}
