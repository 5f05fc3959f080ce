/*
 * Drives the device list page. It starts a ten-second opacity timer while the page is visible and
 * subscribes to BLE device data and pending-device events, unsubscribing on disappearing. Every
 * incoming update is marshalled to the UI thread into the view model. Menu handlers ask for
 * confirmation before clearing bindings, the trend archive or the local keystore, and selecting a
 * device pushes its signal page. Errors in handlers are reported through OutError rather than
 * thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.BLE.Gui.SignalPages;
using JalvaRel.BLE.Gui.ViewModels;
using JalvaRel.BLE.Mapping;
using JalvaRel.Vibration.Client;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    public partial class MainPage
    {
        private bool _timerAlive;

        public MainPage()
        {
            InitializeComponent();
            // The enum default label is set before the view model is built, so anything created
            // afterwards sees the translated text.
            Signal.EnumDefault = Translate.Get(nameof(Translate.No));
            BindingContext = ViewModel = new MainWindowViewModel(e => this.OutError(e));

            VMI = new(this, new string[0]);
        }

        public ViMeasurementInterface VMI { get; }

        private async void vibaseSettings_Clicked(object sender, EventArgs e)
        {
            await VMI.Settings();
        }


        private async void vibaseSaveAll_Clicked(object sender, EventArgs e)
        {
            await VMI.UploadAllDatasets();
        }

        private async void vibaseSync_Clicked(object sender, EventArgs e)
        {
            await VMI.Sync();
        }

        internal MainWindowViewModel ViewModel { get; }

        private async void clearBindings_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (await this.AreYouSure())
                {
                    await ViewModel.Clear();
                    // Bindings are cleared in the view model first; the archive drop then runs on
                    // a worker thread to keep the UI responsive.
                    await Task.Run(() => { BleService.Instance.DatabaseAdapter.DropArchive(); });
                }
            }
            catch (Exception ex)
            {
                await this.OutError(ex);
            }
        }

        private async void clearTrend_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (await this.AreYouSure())
                {
                    await Task.Run(() => { BleService.Instance.DatabaseAdapter.DropArchive(); });
                }
            }
            catch (Exception ex)
            {
                await this.OutError(ex);
            }
        }

        private async void shareKeystore_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (FileSystemTools.LocalKeyStorageExists())
                {
                    await this.ShareLocalKeystore();
                }
            }
            catch (Exception ex)
            {
                await this.OutError(ex);
            }
        }

        private async void deleteKeystore_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Confirmation is asked only when a keystore file exists; with no file the handler
                // does nothing.
                if (File.Exists(FileSystemTools.LocalKeyStoragePath))
                {
                    if (!await this.AreYouSure())
                    {
                        return;
                    }
                    File.Delete(FileSystemTools.LocalKeyStoragePath);
                    // The in-memory key storage is replaced by an empty one so it no longer holds
                    // keys from the deleted file.
                    BleService.Instance.KeyStorage = new BleKeyStorage();
                    await ViewModel.Clear();
                }
            }
            catch (Exception ex)
            {
                await this.OutError(ex);
            }
        }

        private async void RestartButton_Clicked(object sender, EventArgs e)
        {
            await ViewModel.Clear();
        }

        public static bool ResetDeviceList { get; set; }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // The timer keeps running while TimerEvent returns true, so this flag set here and
                // cleared in OnDisappearing controls its lifetime.
                _timerAlive = true;

                Device.StartTimer(TimeSpan.FromSeconds(10), TimerEvent);

                // ResetDeviceList is a one-shot static request: it is cleared on first use, so
                // later appearances keep the device list.
                if (ResetDeviceList)
                {
                    ResetDeviceList = false;
                    ViewModel.NoSensorVisible = true;
                    BleService.Instance.ResetDevices();
                    ViewModel.Devices.Clear();
                }

                BleService.Instance.Init();
                // These handlers are removed again in OnDisappearing; subscribing without that
                // would deliver every update twice after the page reappears.
                BleService.Instance.DeviceDaraReceived += DeviceDaraReceived;

                BleService.Instance.KeyStorage.PendingDeviceAdded += Current_PendingDeviceAdded;

                await Task.Run(() =>
                {
                    // Devices already known to the service are replayed through the data handler,
                    // so the list is filled without waiting for new advertisements.
                    ForceNewDevices();
                });

                await this.CheckImportKeystore();
                ViewModel.ResetPendingDevices();
            }
            catch (Exception ex)
            {
                await this.OutError(ex);
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                _timerAlive = false;
                base.OnDisappearing();

                BleService.Instance.DeviceDaraReceived -= DeviceDaraReceived;
                BleService.Instance.KeyStorage.PendingDeviceAdded -= Current_PendingDeviceAdded;
            }
            catch
            {
                // ignored
            }
        }

        public async void PinPage(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new DevicePinPage());
            }
            catch (Exception ex)
            {
                await this.OutError(ex);
            }
        }

        private void Current_PendingDeviceAdded(object sender, EventArgs e)
        {
            // The key storage may raise this event off the UI thread, so the view model update is
            // posted to the main thread.
            Device.BeginInvokeOnMainThread(ViewModel.ResetPendingDevices);
        }

        private void ForceNewDevices()
        {
            try
            {
                // Only visible, non-pending devices are replayed, each with null values, which
                // pushes the device itself into the view model.
                foreach (var d in BleService.Instance.Devices.Where(d => d.IsVisible && !d.IsPending))
                    DeviceDaraReceived(BleService.Instance, new BleDeviceValuesChangedEventArgs(d, null));
            }
            catch
            {
                // ignored
            }
        }

        private bool TimerEvent()
        {
            try
            {
                var now = DateTime.Now;
                // One timestamp is used for all devices so their opacity is computed against the
                // same moment.
                foreach (var d in BleService.Instance.Devices.Where(i => i.IsVisible))
                    d.SetOpacity(now);
                return _timerAlive;
            }
            catch
            {
                // An exception does not stop the timer; it keeps the same lifetime as a normal
                // tick.
                return _timerAlive;
            }
        }

        private void DeviceDaraReceived(object sender, BleDeviceValuesChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => { ViewModel.SyncDeviceData(e); });
        }

        private async void OnSelection(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (!(e.SelectedItem is BleDevice device))
                    return;
                var page = SignalPageManager.GetPage(device);
                if (page is null)
                    return;
                page.Title = Translate.Get(nameof(Translate.Refreshed)) + device.Updated.ToLongTimeString();
                // A page is pushed only if the top of the stack is not already that page type, so
                // repeated taps do not stack duplicates.
                if (Navigation.NavigationStack.ToList().LastOrDefault()?.GetType() != page.GetType())
                    await Navigation.PushAsync(page);
                // Clearing the selection lets the same device be tapped again.
                deviceView.SelectedItem = null;
            }
            catch (Exception ex)
            {
                await this.OutError(ex);
            }
        }
        private async void deviceView_Refreshing(object sender, EventArgs e)
        {
            try
            {
                // Confirmation is skipped when the list is already empty.
                var a = ViewModel.Devices.Count == 0 ? true : await this.AreYouSure();

                if (a)
                {
                    await ViewModel.Reset();
                }
            }
            catch (Exception ex)
            {
                await this.OutError(ex);
            }
            finally
            {
                // The refresh spinner is stopped in every case, including a declined confirmation
                // or an error.
                refreshView.IsRefreshing = false;
            }
        }


        private async void deviceView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (deviceView.SelectedItem is BleDevice device)
                {
                    var page = SignalPages.SignalPageManager.GetPage(device);
                    if (page is null)
                        return;
                    page.Title = Translate.Get(nameof(Translate.Refreshed)) + device.Updated.ToLongTimeString();
                    if (Navigation.NavigationStack.ToList().LastOrDefault()?.GetType() != page.GetType())
                        await Navigation.PushAsync(page);
                    // Setting SelectedItem to null raises this handler again, but the type check
                    // then fails and it does nothing.
                    deviceView.SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                await this.OutError(ex);
            }
        }
    }
}
