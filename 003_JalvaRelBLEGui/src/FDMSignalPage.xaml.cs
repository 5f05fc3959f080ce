/*
 * Xamarin.Forms page that shows live values for one BLE device and opens further pages for its
 * spectrum, name, diagnostics, settings and firmware. It binds to a view model built from the
 * device. While the page is visible, it listens to the shared BleService's ValuesChanged event and
 * applies matching values to the view model on the main thread. The diagnostic and settings
 * handlers stop the BLE service and download a buffer through the firmware plugin. They open a
 * page with that buffer and then start the service again, whether or not the download worked.
 */
using Xamarin.Forms;
using System;
using JalvaRel.BLE.Gui.ViewModels;
using System.ComponentModel;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FDMSignalPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor, and every handler reads the device from it.
        /// </summary>
        public FDMSignalPageViewModel viewModel;

        public FDMSignalPage(BleDevice device)
        {
            InitializeComponent();

            // The view model is also the binding context, so the XAML bindings and the handlers
            // share one instance.
            BindingContext = viewModel = new FDMSignalPageViewModel(device);
            // This runs before the PropertyChanged handler is attached, so any change it raises
            // before returning reaches only the bindings, not ViewModel_PropertyChanged.
            viewModel.UpdateDeviceValues();
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private async void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Only these two property names are acted on, and other changes are left to the
                // bindings.
                if (e.PropertyName == "Title")
                    Title = viewModel.Title;

                if (e.PropertyName == "Version")
                {
                    // A new version repeats the firmware update check. Null connection info skips
                    // the check and leaves UpdateVisible unchanged.
                    var info = VersionReaderManager.GetConnectionInfo(viewModel.Device);
                    if (info != null)
                        viewModel.UpdateVisible = await Plugin.Firmware.CrossFirmwareManager.Current.UpdateNeeded(info);
                }
            }
            catch { }
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Init runs on each appearance. The handler is added here and removed in
                // OnDisappearing, so the subscription lasts only while the page is shown.
                BleService.Instance.Init();
                BleService.Instance.ValuesChanged += ValuesChanged;

                // This is the same check as on a Version change, so the update flag is also set
                // when the version was already known before the page appeared.
                var info = VersionReaderManager.GetConnectionInfo(viewModel.Device);
                if (info != null)
                    viewModel.UpdateVisible = await Plugin.Firmware.CrossFirmwareManager.Current.UpdateNeeded(info);
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            BleService.Instance.ValuesChanged -= ValuesChanged;
        }

        /// <summary>
        /// Events arrive for every device. Only those whose address matches this page's device are
        /// applied, and the update is posted to the main thread.
        /// </summary>
        private void ValuesChanged(object sender, BleDeviceValuesChangedEventArgs e)
        {
            if (e.Device.Address.IsEqyals(viewModel.Device.Address))
                Device.BeginInvokeOnMainThread(() =>
                {
                    viewModel.SyncNewValues(e);
                });
        }

        public async void Spectrum(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new SpectrumPage(viewModel.Device));
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        public async void ChangeName(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new BTNamePage(viewModel.Device));
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        public async void DiagnosticInfo(object sender, EventArgs e)
        {
            try
            {
                // IsBusy is cleared in the outer finally, so it resets on success, on an exception
                // and when no page opens.
                viewModel.IsBusy = true;
                var info = VersionReaderManager.GetConnectionInfo(viewModel.Device);

                try
                {
                    // The inner finally starts the service again on a worker thread even if the
                    // download throws. The exception then reaches the outer catch and is shown to
                    // the user.
                    BleService.Instance.Stop(500);
                    // Only this handler waits a fixed 3000 ms after stopping; DeviceSettings
                    // downloads straight away.
                    await System.Threading.Tasks.Task.Delay(3000);
                    var buffer = await Plugin.Firmware.CrossFirmwareManager.Current.Download(info, new Plugin.Firmware.OperationToken(), 4);
                    // A null buffer opens no page and shows no error.
                    if (buffer != null)
                    {
                        await Navigation.PushAsync(new FDMInfoPage(viewModel.Device, buffer));
                    }
                }
                finally
                {
                    await System.Threading.Tasks.Task.Run(() => BleService.Instance.Init());
                }
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
            finally
            {
                viewModel.IsBusy = false;
            }
        }

        public async void DeviceSettings(object sender, EventArgs e)
        {
            try
            {
                viewModel.IsBusy = true;
                var info = VersionReaderManager.GetConnectionInfo(viewModel.Device);

                try
                {
                    // Same stop, download and restart sequence as DiagnosticInfo, but Download
                    // gets a different last argument and there is no delay.
                    BleService.Instance.Stop(500);
                    var buffer = await Plugin.Firmware.CrossFirmwareManager.Current.Download(info, new Plugin.Firmware.OperationToken(), 3);
                    if (buffer != null)
                    {
                        await Navigation.PushAsync(new FDMSettingsPage(viewModel.Device, buffer));
                    }
                }
                finally
                {
                    await System.Threading.Tasks.Task.Run(() => BleService.Instance.Init());
                }
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
            finally
            {
                viewModel.IsBusy = false;
            }
        }

        /// <summary>
        /// Unlike the download handlers, this opens the firmware page without stopping the BLE
        /// service.
        /// </summary>
        public async void Update(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new FirmwarePage(viewModel.Device));
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }
    }
}
