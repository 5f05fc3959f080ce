/*
 * Returns a new platform IVPenControl implementation from DependencyService on each call.
 */
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    public static class VPenControlManager
    {
        public static IVPenControl GetController()
        {
            return DependencyService.Get<IVPenControl>(DependencyFetchTarget.NewInstance);
        }


    }
}
