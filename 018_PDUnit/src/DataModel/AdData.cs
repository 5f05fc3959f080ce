using JalvaRel.BLE;

namespace PDUnit
{
    /// <summary>
    /// What a controller reads from a device's advertisement; kept as the device's AdvertisingInfo.
    /// </summary>
    public class AdData
    {
        public double MajorVersion { get; set; }
        public double PfrVersion { get; set; }
        public string Version { get; set; }
        public int Serial { get; set; }
        public DeviceSensor Sensor { get; set; }
        public int Battery { get; set; }
        public PDUSoftVersion SoftVersion { get; set; }
        /// <summary>
        /// Hardware of the PFR board; not in the advertisement, so not available unless set.
        /// </summary>
        public HardwareInfo Hadware { get; set; } = new HardwareInfo();
    }

    public class HardwareInfo
    {
        public bool IsAvailable { get; set; }
        public int Pfr { get; set; }
    }
}
