/*
 * Shows the live signal values of one BLE device and lets the user rename it, pick its template
 * and open plot, firmware, settings or data pages. The constructor builds the view model, fills
 * the template picker and wires the name and picker handlers. OnAppearing subscribes to
 * BleService.ValuesChanged and OnDisappearing unsubscribes. Events for this device's address are
 * marshalled to the main thread, where UpdateValues refreshes the value images, the LED image and
 * the title. Renames and template changes are persisted by running SaveDevices on a background
 * task.
 */
using JalvaRel.BLE.Gui.ViewModels;
using Plugin.Firmware;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    public partial class SignalPage : ContentPage
    {
        /// <summary>
        /// Every handler reads SelectedDevice from this; if the constructor fails before assigning
        /// it, it stays null and later handlers end up in their catch blocks.
        /// </summary>
        private readonly SignalPageViewModel viewModel;
        /// <summary>
        /// Last image source given to stateImage. It starts null, so the first non-null result from
        /// SetLed is always assigned.
        /// </summary>
        private string _ledState;
        public SignalPage(BleDevice device)
        {
            InitializeComponent();
            // Any exception during setup is swallowed, which can leave the page partly filled.
            try
            {
                viewModel = new SignalPageViewModel(device);
                viewModel.SettingsVisible = DetailsManager.HasSettings(device);
                viewModel.NameVisible = DetailsManager.HasName(device);
                viewModel.DataVisible = DetailsManager.HasData(device);
                BindingContext = viewModel;
                IEnumerable<JalvaRel.BLE.Mapping.SignalGroup> tmp = BleService.Instance.AllTempales;
                // A device that already has a template is offered only templates sharing its
                // TemplateKey; otherwise every template is listed.
                if (device.Template != null)
                {
                    tmp = BleService.Instance.AllTempales.Where(t => t.TemplateKey == device.Template.TemplateKey);
                }
                // Names are sorted alphabetically, and duplicate names become separate entries.
                foreach (var item in tmp.Select(i => i.Name).OrderBy(n => n))
                {
                    deviceTypePicker.Items.Add(item);
                }
                // Attached after the items are added and before SelectedIndex is set, so
                // preselecting the current template fires the handler. The name check there turns
                // that call into a no-op.
                deviceTypePicker.SelectedIndexChanged += DeviceTypePicker_SelectedIndexChanged;
                if (device.Template != null)
                {
                    noSensorLabel.IsVisible = false;
                    // IndexOf returns the first match, or -1 when the template's name is not
                    // listed, which leaves the picker unselected.
                    var index = deviceTypePicker.Items.IndexOf(device.Template.Name);
                    if (index >= 0)
                    {
                        deviceTypePicker.SelectedIndex = index;
                    }
                }
                nameBox.Text = device.Name;
                nameBox.Completed += NameBox_Completed;
                SetLed();
                time.Text = Translate.Get("SensorAddress") + device.Address.Address;
            }
            catch
            {
            }
        }

        private async void NameBox_Completed(object sender, EventArgs e)
        {
            try
            {
                // Invalidate runs after the name change so bound views pick up the new name before
                // it is saved.
                viewModel.SelectedDevice.Name = nameBox.Text;
                viewModel.SelectedDevice.Invalidate();
                // Saving runs off the UI thread. Awaiting it routes any failure to OutError.
                await Task.Run(() => { BleService.Instance.SaveDevices(); });
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        private async void DeviceTypePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is picked.
                if (deviceTypePicker.SelectedIndex >= 0)
                {
                    var type = deviceTypePicker.Items[deviceTypePicker.SelectedIndex];
                    // If "A" is the current template and "A" is picked again, nothing happens and
                    // the existing values are kept.
                    if (viewModel.SelectedDevice.Template == null ||
                        viewModel.SelectedDevice.Template.Name != type)
                    {
                        var template = BleService.Instance.AllTempales.FirstOrDefault(i => i.Name == type);
                        if (template != null)
                        {
                            viewModel.SelectedDevice.Template = template;
                            // Both value lists are cleared before they are rebuilt, so no values
                            // from the previous template survive.
                            viewModel.SelectedDevice.Values.Clear();
                            viewModel.SelectedDevice.UpdateValues();
                            viewModel.Values.Clear();
                            viewModel.CheckSignals();
                            // This only ever hides the label; nothing in this page shows it again.
                            if (viewModel.Values.Count > 0 && noSensorLabel.IsVisible)
                            {
                                noSensorLabel.IsVisible = false;
                            }
                            await Task.Run(() => { BleService.Instance.SaveDevices(); });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // A handler is added on each appearance and removed on each disappearance, so the
                // two stay balanced.
                BleService.Instance.Init();
                BleService.Instance.ValuesChanged += Instance_ValuesChanged;
                var info = VersionReaderManager.GetConnectionInfo(viewModel.SelectedDevice);
                if (info != null)
                {
                    // UpdateVisible changes only when connection info exists; otherwise it keeps
                    // its previous value.
                    viewModel.UpdateVisible = await CrossFirmwareManager.Current.UpdateNeeded(info);
                }
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            BleService.Instance.ValuesChanged -= Instance_ValuesChanged;
        }

        private void Instance_ValuesChanged(object sender, BleDeviceValuesChangedEventArgs e)
        {
            try
            {
                // Events for other devices are ignored. UI work is posted to the main thread
                // through BeginInvokeOnMainThread.
                if (e.Device.Address.IsEqyals(viewModel.SelectedDevice.Address))
                {
                    Device.BeginInvokeOnMainThread(UpdateValues);
                }
            }
            catch
            {
            }
        }

        private void UpdateValues()
        {
            try
            {
                VibrationService.Service.Vibrate(300);
                viewModel.SelectedDevice.Invalidate();
                foreach (var item in viewModel.SelectedDevice.Values)
                {
                    // Each value row gets the non-LED variant of its state image (false), while
                    // SetLed uses the LED variant (true).
                    item.Tag = Utils.GetStateImage(item.State, false);
                    item.Invalidate();
                }
                if (viewModel.SelectedDevice.Template != null)
                {
                    noSensorLabel.IsVisible = false;
                }
                viewModel.CheckSignals();
                SetLed();
                // The title shows the time of the device's last update.
                Title = Translate.Get("Refreshed") + viewModel.SelectedDevice.Updated.ToLongTimeString();
            }
            catch
            {
            }
        }

        private void SetLed()
        {
            var old = _ledState;
            if (viewModel.SelectedDevice.Template != null &&
                viewModel.SelectedDevice.Values.Count > 0)
            {
                // The LED shows the highest numeric state among the values; for example, states 0
                // and 2 give the image for 2.
                _ledState = Utils.GetStateImage((JalvaRel.BLE.Mapping.ThresholdState)viewModel.SelectedDevice.Values.Max(v => (int)v.State), true);
            }
            else
            {
                // Without a template or without values, the LED falls back to the Ok image in its
                // non-LED variant.
                _ledState = Utils.GetStateImage(JalvaRel.BLE.Mapping.ThresholdState.Ok, false);
            }
            // The source is reassigned only when the image string actually changes.
            if (_ledState != old)
            {
                stateImage.Source = _ledState;
            }
        }

        private async void OnSelection(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var item = e.SelectedItem as JalvaRel.BLE.Mapping.SignalValue;
                if (item == null)
                {
                    return;
                }
                // Signals whose SaveMode is Ignore open no plot.
                if (item.SourceSignal.SaveMode == JalvaRel.BLE.Mapping.SignalSaveMode.Ignore)
                {
                    return;
                }
                await Navigation.PushAsync(new PlotPage(viewModel.SelectedDevice, item)
                {
                    Title = Translate.Get("Refreshed") + viewModel.SelectedDevice.Updated.ToString()
                });
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
            finally
            {
                // Clearing the selection lets the same row be tapped again. The resulting null
                // selection returns early at the null check above.
                signalView.SelectedItem = null;
            }
        }

        public async void Update(object sender, EventArgs e)
        {
            try
            {
                // Opens the firmware page for this device; navigation errors are reported through
                // OutError.
                await Navigation.PushAsync(new FirmwarePage(viewModel.SelectedDevice));
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        public async void Settings(object sender, EventArgs e)
        {
            try
            {
                // DetailsManager decides how the settings are shown; this page only passes its
                // Navigation and the device.
                await DetailsManager.ShowSettings(Navigation, viewModel.SelectedDevice);
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        public async void Details(object sender, EventArgs e)
        {
            try
            {
                await DetailsManager.ShowData(Navigation, viewModel.SelectedDevice);
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }
    }
}
