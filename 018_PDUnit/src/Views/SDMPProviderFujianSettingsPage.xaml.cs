using System;
using PDUnit.Providers;
using PDUnit.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// Settings page of the Fujian task provider: factory number and encryption of the task file; the values go back into the provider's settings when the
    /// page is left.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SDMPProviderFujianSettingsPage : ContentPage
    {
        private readonly KeyValueSettingsCollection _settings;
        private readonly ITaskProvider _provider;
        private readonly TORROZOProviderViewModel _viewModel;

        public SDMPProviderFujianSettingsPage(KeyValueSettingsCollection settings, ITaskProvider provider)
        {
            _settings = settings;
            _provider = provider;
            InitializeComponent();
            BindingContext = _viewModel = new TORROZOProviderViewModel(settings, provider);
            // the view model reads neither of these two keys
            _viewModel.FactoryNo = settings["FN"];
            _viewModel.UseEncryption = settings["ENC"] != "0";
        }

        /// <summary>Writes the page's values into the settings and stores them.</summary>
        public async System.Threading.Tasks.Task Save()
        {
            _settings["FN"] = _viewModel.FactoryNo ?? _settings["FN"];
            _settings["ENC"] = _viewModel.UseEncryption ? "1" : "0";
            _viewModel.Apply();
            await TaskProviderManager.SaveProviderSettings(_provider, _settings);
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            try
            {
                await Save();
            }
            catch (Exception ex)
            {
                this.OutError(ex);
            }
        }
    }
}
