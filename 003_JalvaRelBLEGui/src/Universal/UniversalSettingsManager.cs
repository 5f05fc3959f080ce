using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    public static class UniversalSettingsManager
    {
        public static IUniversalSettingsControl GetController()
        {
            return DependencyService.Get<IUniversalSettingsControl>(DependencyFetchTarget.NewInstance);
        }
    }
}
