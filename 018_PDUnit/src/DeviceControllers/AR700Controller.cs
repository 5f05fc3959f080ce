/*
 * Acts as the device controller for the "AR7" device type, reaching the device through the shared
 * Bluetooth connection service. It turns raw advertising bytes into AdData, including a
 * slash-separated version string. UpdateNeeded later compares that string part by part against
 * asset versions. Both directions use the same dot-decimal number format. It also supplies the
 * action menu, the page opened for the AC root action, and the online reader used for monitoring.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.BLE;
using JalvaRel.Data;
using JalvaRel.IO.F73;
using PDUnit.Communication;
using PDUnit.DataModel;
using PDUnit.ViewModels;
using PDUnit.Views;
using IDevice = JalvaRel.BLE.IDevice;
using Xamarin.Forms;

namespace PDUnit.DeviceControllers
{
    public class AR700Controller : IDeviceController
    {
        public const string DEVICECODE = "AR7";

        /// <summary>
        /// A fixed "." separator makes the version text built in GetAdData parse back in
        /// UpdateNeeded whatever the current culture is.
        /// </summary>
        private readonly NumberFormatInfo nfi = new NumberFormatInfo() { NumberDecimalSeparator = "." };

        public int MinGain => 0;

        public int MaxGain => 40;

        public int GainStep => 7;

        public string DeviceType => DEVICECODE;

        public bool QuickStart => true;

        public IConnectionService GetConnectionService() => BluetoothConnectionService.Current;

        public bool Exists(IDevice device) => GetConnectionService().DeviceExists(device.BluetoothAddress());

        /// <summary>
        /// Returns null when the connection fails; otherwise it returns a new SelfTestResult with
        /// nothing filled in. The connected flag makes sure Stop runs only after a successful
        /// Connect.
        /// </summary>
        public async Task<SelfTestResult> SelfTest(IDevice device)
        {
            bool connected = false;

            try
            {
                connected = await GetConnectionService().Connect(device.BluetoothAddress());
                if (!connected) return null;

                var result = new SelfTestResult();
                
                return result;
            }
            finally
            {
                if (connected)
                {
                    await GetConnectionService().Stop();
                }
            }
        }

        /// <summary>
        /// The reader is created with streaming allowed and uses the same connection service as
        /// every other call here.
        /// </summary>
        public IMonitoringDataReader CreateOnlineDataReader(DeviceControllerContext context) => new AR700OnlineReader(context, GetConnectionService(), AppSettings.Default) { AllowStream = true };

        public AdData GetAdData(byte[] data)
        {
            // Any exception from deserialization or from building the result yields null instead
            // of propagating.
            try
            {
                var start = data.Deserialize<stAdvertisingPD700>();

                // Ver, BluetoothVer and PfrVer are divided by 100 and rounded to two places, while
                // AlteraVer is printed as is. For example, 123, 5, 210 and 100 give
                // "1.23/5/2.1/1". Battery is capped at 100.
                var result = new AdData
                {
                    Version = Math.Round(start.Ver / 100D, 2).ToString(nfi) + "/" +
                              start.AlteraVer.ToString(nfi) + "/" +
                              Math.Round(start.BluetoothVer / 100D, 2).ToString(nfi) + "/" +
                              Math.Round(start.PfrVer / 100D, 2).ToString(nfi),
                    Serial = start.DeviceNumber,
                    Sensor = (DeviceSensor)start.Sensor,
                    Battery = Math.Min(start.BatPercent, (byte)100),
                    SoftVersion = start.SoftVersion
                };

                return result;
            }
            catch
            {
                return null;
            }
        }

        public Page ActionAlternative(DeviceActionType action, Func<DeviceControllerComand,DeviceControllerContext> contextSelector)
        {
            // Only ACRoot gets a page, built with the context for AcOnline; every other action
            // returns null.
            if(action == DeviceActionType.ACRoot)
            {
                return new AR700MainTabbed(contextSelector.Invoke(DeviceControllerComand.AcOnline));
            }

            return null;
        }

        public async Task Start(DeviceControllerContext context)
        {
            // When the address is unknown to the connection service, the error is shown on the
            // page and no navigation happens.
            if (!Exists(context.Device))
            {
                context.Page.OutError(new Exception(string.Format(Translate.Get("CantFindDevice"), context.Device.BluetoothAddress())));
            }
            else
            {
                await context.Page.Navigation.PushAsync(new ActionPage(context.Device, context.Task, false));
            }
        }

        public bool UpdateNeeded(string deviceVersion, VersionInfo[] assetVersion)
        {
            // Parts are compared in order, and the method returns true at the first device part
            // below its asset counterpart. A higher part does not stop the loop, so "2.0/1"
            // against "1.0/3" still returns true. Null input, unparsable text or fewer assets than
            // parts all end in the catch and give false.
            try
            {
                string[] device = deviceVersion.Trim().Split('/');

                for (int i = 0; i < device.Length; i++)
                {
                    double deviceValue = double.Parse(device[i], nfi);
                    double assetValue = double.Parse(assetVersion[i].Version, nfi);

                    if (deviceValue < assetValue)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        public ObservableCollection<DeviceAction> GetActions(bool testMode, IDevice device)
        {
            // Test mode offers only the AC and HF entries; normal mode adds the archive and
            // test-mode entries.
            if (testMode)
                return new ObservableCollection<DeviceAction>
                {
                    new DeviceAction(null, DeviceActionType.ACRoot) { Name = Translate.Get("ACRoot"), Desc = Translate.Get("ACRoot_desc"), Icon = "ac.png" },
                    new DeviceAction(null, DeviceActionType.HFRoot) { Name = Translate.Get("HFRoot"), Desc = Translate.Get("HFRoot_desc"), Icon = "rfct.png" }
                };

            return new ObservableCollection<DeviceAction>
                {
                    new DeviceAction(null, DeviceActionType.ACRoot) { Name = Translate.Get("ACRoot"), Desc = Translate.Get("ACRoot_desc"), Icon = "ac.png" },
                    new DeviceAction(null, DeviceActionType.HFRoot) { Name = Translate.Get("HFRoot"), Desc = Translate.Get("HFRoot_desc"), Icon = "rfct.png" },
                    new DeviceAction(null, DeviceActionType.Archive) { Name = Translate.Get("DeciceDataAction"), Icon = "database.png", Desc = Translate.Get("ArchiveDesc") },
                    new DeviceAction(null, DeviceActionType.TestMode) { Name = Translate.Get("TestModeName"), Icon = "selftest.png", Desc = Translate.Get("TestModeDesc") }
                };
        }
    }
}
