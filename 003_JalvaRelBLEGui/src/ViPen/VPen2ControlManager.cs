using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    public static class VPen2ControlManager
    {
        public static IVPen2Control GetController()
        {
            return DependencyService.Get<IVPen2Control>(DependencyFetchTarget.NewInstance);
        }
    }
}
