/*
 * Runs a firmware update screen for one BLE device. On appearing, it shows the installed firmware
 * versions and the version offered for update. The button handler stops the shared BLE service,
 * runs the update with an operation token whose progress changes drive the progress bar, then
 * closes the page. The BLE service is re-initialized whether or not the update succeeds, and
 * errors are shown as an alert.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Firmware;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirmwarePage : ContentPage
    {
        private readonly BleDevice _device;
        /// <summary>
        /// Passed to UpdateFirmware; its Progress change notifications are the only source for the
        /// progress bar.
        /// </summary>
        public OperationToken Token { get; } = new OperationToken();
        public FirmwarePage(BleDevice device)
        {
            _device = device;
            InitializeComponent();
            BindingContext = device;
            Token.PropertyChanged += Token_PropertyChanged;
        }

        private void Token_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(OperationToken.Progress))
            {
                // UI controls must be changed on the main thread, so the bar update is dispatched
                // there.
                Device.BeginInvokeOnMainThread(() =>
                {
                    progress.Progress = Token.Progress;
                });
            }
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                var info = VersionReaderManager.GetConnectionInfo(_device);
                if (info != null)
                {
                    // Versions "1.2" and "3.0" are shown as "1.2/3.0".
                    oldText.Text = string.Join("/", info.Firmware.Select(f => f.Version));
                    newText.Text = await CrossFirmwareManager.Current.UpdateVersion(info);
                }
            }
            catch
            {
            }
        }
        public async void Update(object sender, EventArgs e)
        {
            try
            {
                // Blocks a second update from starting while one runs; the outer finally
                // re-enables it even after an error.
                button.IsEnabled = false;
                var info = VersionReaderManager.GetConnectionInfo(_device);
                if (info != null)
                {
                    try
                    {
                        // The service is stopped, then three seconds pass before the updater is
                        // handed the device.
                        BleService.Instance.Stop(500);
                        await Task.Delay(3000);
                        await CrossFirmwareManager.Current.UpdateFirmware(info, Token);
                        await Navigation.PopAsync();
                    }
                    finally
                    {
                        // Runs in a finally so the service restarts even when the update throws,
                        // before the outer catch shows the alert.
                        await Task.Run(() => BleService.Instance.Init());
                    }

                }

            }
            catch (Exception ex)
            {
                await OutError(ex);
            }
            finally
            {
                button.IsEnabled = true;
            }

        }
        private async Task OutError(Exception exc)
        {
            await DisplayAlert(Translate.Get("Error"), exc.Message, Translate.Get("Ok"));
        }
    }
}
