using PDUnit.Providers;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// Settings page of the local-storage task provider.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SDMPProviderSettingsPageZhejiang : ProviderSettingsPage
    {
        public SDMPProviderSettingsPageZhejiang(KeyValueSettingsCollection settings, ITaskProvider provider) : base(settings, provider)
        {
            InitializeComponent();
        }
    }
}
