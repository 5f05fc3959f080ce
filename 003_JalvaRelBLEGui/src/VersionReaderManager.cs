using Plugin.Firmware;

namespace JalvaRel.BLE.Gui
{
    public static class VersionReaderManager
    {
        /// <summary>
        /// How to reach a device and the firmware it reports (Version, else SoftVersion); null for
        /// a demo device or one without a template, which cannot be connected.
        /// </summary>
        public static DeviceConnectionInfo GetConnectionInfo(BleDevice device)
        {
            if (device == null || device.IsDemo || device.Template == null || device.Address?.Data == null)
                return null;
            var info = new DeviceConnectionInfo { DeviceId = device.Type, Connection = device.Address.Address };
            var version = !string.IsNullOrEmpty(device.Version) ? device.Version : device.SoftVersion > 0 ? device.SoftVersion.ToString() : null;
            if (version != null)
                info.Firmware.Add(new FirmwareInfo { DeviceId = device.Type, Version = version });
            return info;
        }
    }
}
