// Stands in for OxyPlot.Xamarin.Forms.Platform.Android.PlotViewRenderer: Init() keeps the renderer linked on Android;
// headless there is no renderer to keep.
namespace OxyPlot.Xamarin.Forms.Platform.Android
{
    public class PlotViewRenderer
    {
        public static void Init()
        {
        }
    }
}
