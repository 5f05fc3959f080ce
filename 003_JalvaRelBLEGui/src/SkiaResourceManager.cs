using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    public static class SkiaResourceManager
    {
        /// <summary>The platform's image loader (DependencyService).</summary>
        public static ISkiaResourceManager Instance => DependencyService.Get<ISkiaResourceManager>();
    }
}
