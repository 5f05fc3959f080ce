using PDUnit.Providers;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// Settings page of the TORROZO Bluetooth provider: device name, zip, Bluetooth timeout and task wait time.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SDMPProviderSettingsPage : ProviderSettingsPage
    {
        public SDMPProviderSettingsPage(KeyValueSettingsCollection settings, ITaskProvider provider) : base(settings, provider)
        {
            InitializeComponent();
        }

        protected override void ApplyPage()
        {
            _settings["BDN"] = _viewModel.Selected ?? _settings["BDN"];
            _settings["zip"] = _viewModel.Zip ? "1" : "0";
            _settings["BTO"] = _viewModel.BluetoothTimeout.ToString();
            _settings["TWT"] = _viewModel.TaskWaitTimeout.ToString();
        }
    }
}
