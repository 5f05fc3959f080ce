/*
 * Sets up a tabbed UHF measurement page from a device controller context and gives the prpd and
 * prps filters the current app settings.
 */
using PDUnit.DataModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UhfPageTabbed : BaseMeasurementPage
    {
        public UhfPageTabbed(DeviceControllerContext context)
            : base(context)
        {
            // Runs first so the XAML-named prpd and prps fields are assigned before their
            // FilterInfo is used.
            InitializeComponent();
            InitMenu();

            // With no Entry in the context, the first, third and fourth flags are true; the second
            // is always false.
            SetPanelState(context.Entry==null, false, context.Entry == null, context.Entry == null);
            
            prpd.FilterInfo.Settings = CurrentAppSettings;
            prps.FilterInfo.Settings = CurrentAppSettings;

            //испрвляет глюк xamarin - после SingleTop возможно появление лишней кнопки back
            NavigationPage.SetHasBackButton(this, false);
        }

    }
}
