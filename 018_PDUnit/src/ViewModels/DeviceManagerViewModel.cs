using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.BLE;
using JalvaRel.BLE.Mapping;
using PDUnit.Communication;
using PDUnit.DeviceControllers;

namespace PDUnit.ViewModels
{
    /// <summary>
    /// The device list: the paired Bluetooth devices whose name starts with the device type of a
    /// known controller (e.g. "PDU-1234"), the serial being the rest of the name.
    /// </summary>
    public class DeviceManagerViewModel : BaseViewModel
    {
        public ObservableCollection<BleDevice> VisibleDevices { get; } = new ObservableCollection<BleDevice>();

        public DeviceAction Archive { get; } = new DeviceAction(null, DeviceActionType.Archive)
        {
            Name = Translate.Get("DeciceDataAction"),
            Icon = "database.png",
            Desc = Translate.Get("ArchiveDesc"),
        };

        private Task _refresh;

        /// <summary>
        /// Lists the paired devices again; a call while a listing runs waits for that one.
        /// </summary>
        public Task RefreshAsync()
        {
            if (_refresh == null || _refresh.IsCompleted)
                _refresh = Refresh();
            return _refresh;
        }

        private async Task Refresh()
        {
            IsBusy = true;
            try
            {
                var paired = await Task.Run(() => BluetoothConnectionService.Current.Connection.GetDevices()?.ToList());
                VisibleDevices.Clear();
                foreach (var d in paired ?? Enumerable.Empty<System.Collections.Generic.KeyValuePair<string, string>>())
                {
                    var controller = DeviceControllerManager.Current.Controllers.FirstOrDefault(c => d.Key != null && d.Key.StartsWith(c.DeviceType, StringComparison.OrdinalIgnoreCase));
                    if (controller == null) continue;
                    VisibleDevices.Add(new BleDevice
                    {
                        Name = d.Key,
                        Template = new SignalGroup { TemplateKey = controller.DeviceType, Name = d.Key },
                        Address = BleAddress.Parse(d.Value, ':'),
                        UniqueId = d.Key.Substring(controller.DeviceType.Length).TrimStart('-', '_', ' '),
                        Version = string.Empty,
                    });
                }
            }
            catch
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
