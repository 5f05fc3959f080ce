// Stands in for ZXing.Net.Mobile.Forms.Android.Platform: Init() keeps the scanner renderer linked on Android;
// headless there is none.
namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}
