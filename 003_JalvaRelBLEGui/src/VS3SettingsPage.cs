/*
 * Settings page whose buttons drive a shared view model: uploading the configuration, generating
 * an AES key or resetting it, each behind a try/catch that reports failures through OutError. The
 * AES actions first ask for confirmation and close the page only when the view model reports
 * success.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    using ViewModels;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VS3SettingsPage
    {
        public VS3SettingsPage(BaseUniversalSettingsModelChildren viewModel)
        {
            InitializeComponent();
            // The same instance serves XAML bindings and the click handlers, so both see one
            // state.
            BindingContext = ViewModel = viewModel;
        }

        public BaseUniversalSettingsModelChildren ViewModel { get; }

        public async void UploadConfig(object sender, EventArgs e)
        {
            try
            {
                await ViewModel.WriteSetup(null);
                // Reached only after the write completes; if it throws, the page stays open.
                await Navigation.PopAsync();
            }
            catch (Exception exception)
            {
                // These handlers are async void, so an escaping exception would go unobserved by
                // any caller.
                await this.OutError(exception);
            }
        }

        private async void generateAesKey_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (await this.AreYouSure())
                {
                    // A false result leaves the page open.
                    if (await ViewModel.GenerateAes(this))
                    {
                        await Navigation.PopAsync();
                    }
                }
            }
            catch (Exception exception)
            {
                await this.OutError(exception);
            }
        }

        private async void ResetAes_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (await this.AreYouSure())
                {
                    if (await ViewModel.ResetAes(this))
                    {
                        await Navigation.PopAsync();
                    }
                }
            }
            catch (Exception exception)
            {
                await this.OutError(exception);
            }
        }
    }
}
