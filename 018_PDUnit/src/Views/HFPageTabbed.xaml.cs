/*
 * Page that builds its XAML views and menu, then gives the shared app settings to the prpd and
 * prps filter info and message builders, and exposes prpd to callers.
 */
using PDUnit.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HFPageTabbed : BaseMeasurementPage
	{
		public HFPageTabbed(DeviceControllerContext context) : base(context)
        {
			// This must run first, because it creates the prpd and prps elements that the lines
			// below use.
			InitializeComponent();
            InitMenu();

            prpd.FilterInfo.Settings = CurrentAppSettings;
            prps.FilterInfo.Settings = CurrentAppSettings;
            // The first and third flags are true only when the context has no Entry.
            SetPanelState(context.Entry == null, false, context.Entry == null, false);

            prpd.MessageBuilder.AppSettings = CurrentAppSettings;
            prps.MessageBuilder.AppSettings = CurrentAppSettings;

            NavigationPage.SetHasBackButton(this, false);
        }

        public MatrixPRPDPage Prpd => prpd;
    }
}
