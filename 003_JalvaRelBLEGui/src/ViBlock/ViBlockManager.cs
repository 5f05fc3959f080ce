using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    public static class ViBlockManager
    {
        public static IViBlockControl GetController()
        {
            return DependencyService.Get<IViBlockControl>(DependencyFetchTarget.NewInstance);
        }
    }
}
