using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    public static class DB2Manager
    {
        public static IDB2Control GetController()
        {
            return DependencyService.Get<IDB2Control>(DependencyFetchTarget.NewInstance);
        }
    }
}
