using PDUnit.Providers;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// Settings page of the FTP task provider: server address, user, password and task folder.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SDMPProviderSettingsPageCaldario : ProviderSettingsPage
    {
        public SDMPProviderSettingsPageCaldario(KeyValueSettingsCollection settings, ITaskProvider provider) : base(settings, provider)
        {
            InitializeComponent();
        }

        protected override void ApplyPage()
        {
            _settings["FTP"] = _viewModel.Ftp ?? _settings["FTP"];
            _settings["FTPU"] = _viewModel.User ?? _settings["FTPU"];
            _settings["FTPP"] = _viewModel.Password ?? _settings["FTPP"];
            _settings["CST"] = _viewModel.Customer ?? _settings["CST"];
        }
    }
}
