/*
 * Persists the user's task provider choice: the page binds to a fresh provider view model, and
 * when it disappears the selected provider's name is written into the configuration and saved,
 * with any error ignored.
 */
using Xamarin.Forms;

using Xaml = Xamarin.Forms.Xaml;

using System;
using PDUnit.Providers;

namespace PDUnit.Views
{
    [Xaml.XamlCompilation(Xaml.XamlCompilationOptions.Compile)]
    public partial class TaskProviderPage : ContentPage
    {
        private ViewModels.ProviderViewModel viewModel;

        public TaskProviderPage()
        {
            this.InitializeComponent();
            // The field keeps the view model so Save can read the selection.
            this.BindingContext = viewModel = new ViewModels.ProviderViewModel();
        }

        async void Save()
        {
            try
            {
                TaskProviderConfiguration configuration = await TaskProviderManager.GetConfigurationAsync();
                // If nothing is selected, this throws and the catch skips saving.
                configuration.Selected = viewModel.Selected.Name;
                await TaskProviderManager.SaveConfigurationAsync();
            }
            catch
            {
            }
        }
        protected override void OnDisappearing()
        {
            try
            {
                // Save is async void and not awaited, so base.OnDisappearing runs without waiting
                // for the save to finish.
                Save();
                base.OnDisappearing();
            }
            catch
            {
            }
        }
    }
}
