using PDUnit.Providers;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// Settings page of the REST task provider: service address and its credentials.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SDMPProviderSettingsPageZaltadex : ProviderSettingsPage
    {
        public SDMPProviderSettingsPageZaltadex(KeyValueSettingsCollection settings, ITaskProvider provider) : base(settings, provider)
        {
            InitializeComponent();
        }

        protected override void ApplyPage()
        {
            _settings["REST"] = _viewModel.Rest ?? _settings["REST"];
            _settings["RESTU"] = _viewModel.RestUser ?? _settings["RESTU"];
            _settings["RESTP"] = _viewModel.RestPassword ?? _settings["RESTP"];
        }
    }
}
