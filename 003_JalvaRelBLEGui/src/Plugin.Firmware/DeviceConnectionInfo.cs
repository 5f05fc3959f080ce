using System.Collections.Generic;

namespace Plugin.Firmware
{
    /// <summary>
    /// The device to connect to: its type (DeviceId), its Bluetooth address (Connection) and the
    /// firmware it runs.
    /// </summary>
    public class DeviceConnectionInfo
    {
        public string DeviceId { get; set; }
        public string Connection { get; set; }
        public List<FirmwareInfo> Firmware { get; set; } = new List<FirmwareInfo>();
    }
}
