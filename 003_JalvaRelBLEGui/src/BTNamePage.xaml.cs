/*
 * Lets the user rename a BLE device. The constructor fills SensorName from the device's
 * InternalName with trailing NUL characters removed, and the page binds to itself so the entry
 * edits that property. Update, the button handler, locks the controls and stops the BLE service.
 * It waits three seconds and writes the name through the firmware manager. The service is then
 * restarted on a background task whatever the result, and any exception is shown by
 * BlePageHelper.OutError before the controls are unlocked.
 */
using System;
using System.Threading.Tasks;
using Plugin.Firmware;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BTNamePage : ContentPage
    {
        private readonly BleDevice _device;
        private string _sensorName;

        public BTNamePage(BleDevice device)
        {
            _device = device;
            InitializeComponent();

            BindingContext = this;

            SensorName = _device.InternalName.TrimEnd('\0');
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public string SensorName
        {
            get => _sensorName;
            set
            {
                _sensorName = value;
                OnPropertyChanged();
            }
        }

        public async void Update(object sender, EventArgs e)
        {
            try
            {
                entry.SendCompleted();
                entry.IsEnabled = false;
                button.IsEnabled = false;
                var info = VersionReaderManager.GetConnectionInfo(_device);
                // With no connection info, nothing is written and no error is shown; the controls
                // are simply re-enabled.
                if (info != null)
                {
                    try
                    {
                        BleService.Instance.Stop(500);
                        await Task.Delay(3000);
                        var res = await CrossFirmwareManager.Current.SetName(info, SensorName);
                        // Only a true result closes the page; false leaves it open so the user can
                        // try again.
                        if (res)
                        {
                            await Navigation.PopAsync();
                        }
                    }
                    finally
                    {
                        await Task.Run(() =>
                        {
                            BleService.Instance.Init();
                        });
                    }
                }
            }
            catch (Exception exception)
            {
                await BlePageHelper.OutError(this, exception);
            }
            finally
            {
                entry.IsEnabled = true;
                button.IsEnabled = true;
            }
        }
    }
}
