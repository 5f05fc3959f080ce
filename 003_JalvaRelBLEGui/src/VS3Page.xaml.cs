/*
 * Shows one BLE device's settings: the constructor labels the sensor address, binds a child
 * settings view model and starts a first read. A non-null read result is appended to the service's
 * demo device data when that data exists. Pull-to-refresh reads again only if the last read is
 * over five seconds old. The tools button opens a settings page that shares the same view model,
 * and errors from each handler go to BlePageHelper.OutError.
 */
using System;
using JalvaRel.BLE.Gui.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VS3Page : ContentPage
    {
        public VS3Page(BleDevice device, bool hasNames)
        {
            InitializeComponent();

            time.Text = Translate.Get("SensorAddress") + device.Address.Address;
            BindingContext = ViewModel = new BaseUniversalSettingsModelChildren(device);
            HasNames = hasNames;
            // Read is async void, so the constructor returns before the read finishes and its
            // errors are handled inside Read.
            Read();
        }

        private async void Read()
        {
            try
            {
                var res = await ViewModel.ReadSetup(true, true);
                if (res != null && BleService.Instance.DemoDevices != null)
                {
                    BleService.Instance.DemoDevices.AppendData(ViewModel.Device, res);
                }
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        public bool HasNames
        {
            get;
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        public BaseUniversalSettingsModelChildren ViewModel
        {
            get;
        }

        private async void Tools_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The same ViewModel instance is passed, so both pages work on one model.
                await Navigation.PushAsync(new VS3SettingsPage(ViewModel));
            }
            catch (Exception exception)
            {
                await BlePageHelper.OutError(this, exception);
            }
        }

        private async void Refreshing(object sender, EventArgs e)
        {
            try
            {
                // For example, a read 3 seconds ago skips the reread, and the spinner still stops
                // in finally.
                if ((DateTime.Now - ViewModel.ReadTime).TotalSeconds > 5)
                {
                    await ViewModel.ReadSetup(true, true);
                }
            }
            catch (Exception exception)
            {
                await BlePageHelper.OutError(this, exception);
            }
            finally
            {
                // Runs after a read, a skip or an error, so the refresh indicator is always
                // cleared.
                deviceView.IsRefreshing = false;
            }
        }
    }
}
