using System;
using System.Threading.Tasks;
using PDUnit.Providers;
using PDUnit.ViewModels;
using Xamarin.Forms;

namespace PDUnit.Views
{
    /// <summary>
    /// Base of the TORROZO providers' settings pages: binds a TORROZOProviderViewModel on the provider's settings;
    /// the values go back into the provider's settings when the page is left.
    /// </summary>
    public class ProviderSettingsPage : ContentPage
    {
        protected readonly KeyValueSettingsCollection _settings;
        private readonly ITaskProvider _provider;
        private protected readonly TORROZOProviderViewModel _viewModel;

        public ProviderSettingsPage(KeyValueSettingsCollection settings, ITaskProvider provider)
        {
            _settings = settings;
            _provider = provider;
            BindingContext = _viewModel = new TORROZOProviderViewModel(settings, provider);
        }

        /// <summary>Writes the page's own values, those the view model doesn't keep, into the settings.</summary>
        protected virtual void ApplyPage()
        {
        }

        /// <summary>Writes the page's values into the settings and stores them.</summary>
        public async Task Save()
        {
            ApplyPage();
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
