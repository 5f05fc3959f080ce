using System;
using PDUnit.Providers;
using PDUnit.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// Settings page of the REST task provider: service address and its credentials; the values go back into the provider's settings when the
    /// page is left.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SDMPProviderSettingsPageZaltadex : ContentPage
    {
        private readonly KeyValueSettingsCollection _settings;
        private readonly ITaskProvider _provider;
        private readonly TORROZOProviderViewModel _viewModel;

        public SDMPProviderSettingsPageZaltadex(KeyValueSettingsCollection settings, ITaskProvider provider)
        {
            _settings = settings;
            _provider = provider;
            InitializeComponent();
            BindingContext = _viewModel = new TORROZOProviderViewModel(settings, provider);
        }

        /// <summary>Writes the page's values into the settings and stores them.</summary>
        public async System.Threading.Tasks.Task Save()
        {
            _settings["REST"] = _viewModel.Rest ?? _settings["REST"];
            _settings["RESTU"] = _viewModel.RestUser ?? _settings["RESTU"];
            _settings["RESTP"] = _viewModel.RestPassword ?? _settings["RESTP"];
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
