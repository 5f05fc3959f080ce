// The layout ids that MainActivity gives Xamarin.Forms (no aapt here to generate them; the values are in aapt's
// layout range).
namespace JalvaRel.BLE.Gui.Droid
{
    public partial class Resource
    {
        public partial class Layout
        {
            public const int Tabbar = 2131427328;
            public const int Toolbar = 2131427329;
        }
    }
}
