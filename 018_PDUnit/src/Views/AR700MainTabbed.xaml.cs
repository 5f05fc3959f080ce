/*
 * Sets up a measurement page whose levels, PRPD and PRPS views share the current app settings for
 * filtering, with the location button disabled and no back button.
 */
using RALVETRA.XamForms.Popup.Views;
using PDUnit.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AR700MainTabbed : BaseMeasurementPage
    {
        public AR700MainTabbed(DeviceControllerContext context) : base(context)
        {
            // Must run first, because the named XAML elements configured below exist only after
            // it.
            InitializeComponent();

            //set location button
            CurrentAppSettings.Location.IsEnabled = false;

            //set filters popup settings
            levels.FilterInfo.Settings = CurrentAppSettings;
            prpd.FilterInfo.Settings = CurrentAppSettings;
            prps.FilterInfo.Settings = CurrentAppSettings;

            //always show selector
            prpd.ChannelSelector.IsVisible = true;
            prps.ChannelSelector.IsVisible = true;

            // The first two flags are true only when the context has no Entry; the last two are
            // false.
            SetPanelState(context.Entry == null, context.Entry == null, false, false);

            InitMenu();

            NavigationPage.SetHasBackButton(this, false);
        }

        public MatrixPRPDPage Prpd => this.prpd;

    }
}
