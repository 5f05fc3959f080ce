using PDUnit.Providers;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// Settings page of the broadcast task provider.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SDMPProviderSettingsPageBC : ProviderSettingsPage
    {
        public SDMPProviderSettingsPageBC(KeyValueSettingsCollection settings, ITaskProvider provider) : base(settings, provider)
        {
            InitializeComponent();
        }
    }
}
