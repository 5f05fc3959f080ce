using Xamarin.Forms;

namespace PDUnit
{
    /// <summary>
    /// Tablets and desktops count as big screens (the button strips are laid out in two rows).
    /// </summary>
    public static class ScreenSizeInfo
    {
        public static bool IsBigScreen => Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop;
    }
}
