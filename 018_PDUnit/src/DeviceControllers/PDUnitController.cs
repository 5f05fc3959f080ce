/*
 * Device controller for the "PDU" Bluetooth unit, used through IDeviceController. It fixes the
 * gain range, routes all connections through the shared BluetoothConnectionService instance, and
 * turns raw advertising bytes into AdData with a slash-separated version string. UpdateNeeded
 * parses that version string part by part. The controller also opens ActionPage for a device that
 * the connection service can find, and builds the menu of measurement actions for normal and test
 * mode.
 */
using JalvaRel.BLE;
using JalvaRel.Data;
using JalvaRel.Data.AR700Wireless;
using JalvaRel.IO;
using JalvaRel.IO.F73;
using PDUnit.Communication;
using PDUnit.DataModel;
using IDevice = JalvaRel.BLE.IDevice;
using PDUnit.ViewModels;
using PDUnit.Views;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Linq;

namespace PDUnit.DeviceControllers {
    /// <summary>
    /// Pairs an AR700 header with a jagged array of short samples.
    /// </summary>
    class AR700QueueItem {
        public stHeaderAR700 Header { get; set; }
        public short[][] Data { get; set; }
    }

    public class PDUnitController : IDeviceController {
        /// <summary>
        /// Fixes the decimal separator to "." so version strings are formatted and parsed the same
        /// way under every device culture; otherwise 1.5 could appear as "1,5" and fail to parse.
        /// </summary>
        readonly NumberFormatInfo nfi = new NumberFormatInfo { NumberDecimalSeparator = "." };

        public int MinGain { get; } = -8;

        public int MaxGain { get; } = 80;

        public int GainStep { get; } = 10;

        public string DeviceType { get; } = "PDU";

        public bool QuickStart { get; } = true;

        public IConnectionService GetConnectionService() {
            return BluetoothConnectionService.Current;
        }

        /// <summary>
        /// Looks the device up by its Bluetooth address in the connection service.
        /// </summary>
        public bool Exists(IDevice device) {
            var exists = GetConnectionService().DeviceExists(device.BluetoothAddress());
            return exists;
        }

        /// <summary>
        /// Returns no alternative page for any action.
        /// </summary>
        public Page ActionAlternative(DeviceActionType action, Func<DeviceControllerComand, DeviceControllerContext> contextSelector) {
            return null;
        }

        /// <summary>
        /// Returns null when the connection fails, and an empty SelfTestResult when it succeeds.
        /// The finally block stops the service only after a successful connect, on both the return
        /// path and the exception path.
        /// </summary>
        public async Task<SelfTestResult> SelfTest(IDevice device) {
            var connected = false;
            try {
                connected = await GetConnectionService().Connect(device.BluetoothAddress());
                if (!connected)
                    return null;

                var res = new SelfTestResult { };
                return res;
            } finally {
                if (connected)
                    await GetConnectionService().Stop();
            }
        }

        /// <summary>
        /// The reader shares the controller's connection service and default app settings, with
        /// streaming enabled.
        /// </summary>
        public IMonitoringDataReader CreateOnlineDataReader(DeviceControllerContext context) {
            return new PDUnitOnlineReader(context, GetConnectionService(), AppSettings.Default) { AllowStream = true };
        }

        public AdData GetAdData(byte[] data) {
            try {
                // Version fields arrive as hundredths. For example, Ver 215, AlteraVer 7,
                // BluetoothVer 310 and PfrVer 102 give "2.15/7/3.1/1.02". AlteraVer is not scaled,
                // and trailing zeros are dropped by the formatting.
                var adv = Extensions.Deserialize<stAdvertising>(data);
                var res = new AdData {
                    MajorVersion = adv.Ver / 100d,
                    PfrVersion = adv.PfrVer / 100d,
                    Version = (Math.Round(adv.Ver / 100d, 2)).ToString(nfi) + "/" + adv.AlteraVer.ToString(nfi) + "/" + (Math.Round(adv.BluetoothVer / 100d, 2)).ToString(nfi) + "/" + (Math.Round(adv.PfrVer / 100d, 2)).ToString(nfi),
                    Serial = adv.DeviceNumber,
                    Sensor = (DeviceSensor)adv.Sensor,
                    Battery = Math.Min(adv.BatPercent, (byte)100),
                    SoftVersion = adv.SoftVersion,
                };
                // Battery is clamped so that values above 100 read as 100.
                return res;
            } catch {
                // Any deserialization or conversion failure yields null instead of throwing.
                return null;
            }
        }

        /// <summary>
        /// Shows a translated error naming the address when the device is unknown. Otherwise it
        /// pushes ActionPage for the context's device and task.
        /// </summary>
        public async Task Start(DeviceControllerContext context) {
            if (!Exists(context.Device)) {
                PageExtensions.OutError(context.Page, new Exception(string.Format(Translate.Get("CantFindDevice"), context.Device.BluetoothAddress())));
            } else {
                await context.Page.Navigation.PushAsync(new ActionPage(context.Device, context.Task, false));
            }
        }

        public bool UpdateNeeded(string deviceVersion, VersionInfo[] assetVersion) {
            try {
                // Each part is compared only with the asset entry at the same index, and the first
                // part lower than its asset entry returns true. Against assets 2.15, 8, 3.1 and
                // 1.02, the device string "2.15/7/3.1/1.02" needs an update at index 1. A higher
                // part does not stop the loop, and extra asset entries are ignored.
                var devicedVersions = deviceVersion.Trim().Split('/');
                for (int i = 0; i < devicedVersions.Length; i++) {
                    var dev = double.Parse(devicedVersions[i], nfi);
                    var asset = double.Parse(assetVersion[i].Version, nfi);
                    if (dev < asset)
                        return true;
                }
                return false;
            } catch {
                // A parse error, a null string, or fewer asset entries than device parts all
                // report no update.
                return false;
            }
        }

        public ObservableCollection<DeviceAction> GetActions(bool testMode, IDevice device) {
            // Test mode offers UHF, AC, HF and the automatic self check. Normal mode adds TEV, the
            // device archive and a switch to test mode, and leaves out the self check.
            return testMode ?
                new ObservableCollection<DeviceAction> {
                    new DeviceAction(null, DeviceActionType.UHFRoot ) { Name = Translate.Get("UHFRoot"), Desc = Translate.Get("UHFRoot_desc"), Icon = "onlinepd.png" },
                    new DeviceAction(null, DeviceActionType.ACRoot) { Name = Translate.Get("ACRoot"), Desc = Translate.Get("ACRoot_desc"), Icon = "ac.png" },
                    new DeviceAction(null, DeviceActionType.HFRoot) { Name = Translate.Get("HFRoot"), Desc = Translate.Get("HFRoot_desc"), Icon = "rfct.png" },
                    new DeviceAction(null, DeviceActionType.SelfCheck) { Name = Translate.Get("AutoSelfCheck"), Icon = "selftest.png", Desc = Translate.Get("AutoSelfCheckDesc") },
                }
                :
                new ObservableCollection<DeviceAction> {
                    new DeviceAction(null, DeviceActionType.UHFRoot) { Name = Translate.Get("UHFRoot"), Desc = Translate.Get("UHFRoot_desc"), Icon = "onlinepd.png" },
                    new DeviceAction(null, DeviceActionType.ACRoot) { Name = Translate.Get("ACRoot"), Desc = Translate.Get("ACRoot_desc"), Icon = "ac.png" },
                    new DeviceAction(null, DeviceActionType.TEVRoot) { Name = Translate.Get("TEVRoot"), Desc = Translate.Get("TEVRoot_desc"), Icon = "TEV.png" },
                    new DeviceAction(null, DeviceActionType.HFRoot) { Name = Translate.Get("HFRoot"), Desc = Translate.Get("HFRoot_desc"), Icon = "rfct.png" },
                    new DeviceAction(null, DeviceActionType.Archive) { Name = Translate.Get("DeciceDataAction"), Icon = "database.png", Desc = Translate.Get("ArchiveDesc") },
                    new DeviceAction(null, DeviceActionType.TestMode) { Name = Translate.Get("TestModeName"), Icon = "selftest.png", Desc = Translate.Get("TestModeDesc") },
                };
        }

    }

}
