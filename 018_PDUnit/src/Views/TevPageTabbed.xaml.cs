/*
 * Sets up a tabbed measurement page: after the XAML loads, three views get the current app
 * settings for filtering, the menu is built and the back button is hidden.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TevPageTabbed : BaseMeasurementPage
    {
        public TevPageTabbed(DataModel.DeviceControllerContext context) : base(context)
		{
			InitializeComponent();
			// These assignments must follow InitializeComponent, which creates the named views
			// from the XAML.
			levels.FilterInfo.Settings = CurrentAppSettings;
			prpd.FilterInfo.Settings = CurrentAppSettings;
			prps.FilterInfo.Settings = CurrentAppSettings;
			InitMenu();
			SetPanelState(context.Entry == null, false, false, false);
			NavigationPage.SetHasBackButton(this, false);
		}
    }
}
