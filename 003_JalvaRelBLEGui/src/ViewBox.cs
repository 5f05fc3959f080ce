using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// Scales its content uniformly to fill the space it is given (as a WPF Viewbox).
    /// </summary>
    public class ViewBox : ContentView
    {
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
            if (Content == null || width <= 0 || height <= 0)
                return;
            var size = Content.Measure(double.PositiveInfinity, double.PositiveInfinity).Request;
            if (size.Width <= 0 || size.Height <= 0)
                return;
            Content.Scale = System.Math.Min(width / size.Width, height / size.Height);
        }
    }
}
