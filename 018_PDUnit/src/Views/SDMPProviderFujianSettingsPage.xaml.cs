using PDUnit.Providers;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// Settings page of the Fujian task provider: factory number and encryption of the task file.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SDMPProviderFujianSettingsPage : ProviderSettingsPage
    {
        public SDMPProviderFujianSettingsPage(KeyValueSettingsCollection settings, ITaskProvider provider) : base(settings, provider)
        {
            InitializeComponent();
            // the view model reads neither of these two keys
            _viewModel.FactoryNo = settings["FN"];
            _viewModel.UseEncryption = settings["ENC"] != "0";
        }

        protected override void ApplyPage()
        {
            _settings["FN"] = _viewModel.FactoryNo ?? _settings["FN"];
            _settings["ENC"] = _viewModel.UseEncryption ? "1" : "0";
        }
    }
}
