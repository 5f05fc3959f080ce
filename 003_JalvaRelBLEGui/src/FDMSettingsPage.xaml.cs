/*
 * Settings page for a BLE device's raw data that hands editing and upload to a view model; the
 * Upload handler marks it busy, closes the page only when upload reports success, and otherwise
 * shows errors.
 */
using System;

using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    using JalvaRel.BLE.Gui.ViewModels;

    public partial class FDMSettingsPage : ContentPage
    {
        public FDMSettingsPage(BleDevice device, byte[] data)
        {
            InitializeComponent();
            // One instance serves both bindings and Upload, so they share state.
            BindingContext = ViewModel = new FDMSettingsPageViewModel(device, data);
        }

        public FDMSettingsPageViewModel ViewModel { get; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public async void Upload(object sender, EventArgs e)
        {
            try
            {
                ViewModel.IsBusy = true;
                if (await ViewModel.Upload())
                {
                    await Navigation.PopAsync();
                }
            }
            catch (Exception exception)
            {
                await BlePageHelper.OutError(this, exception);
            }
            finally
            {
                // Clears busy after success, false result or exception.
                ViewModel.IsBusy = false;
            }
        }
    }
}
