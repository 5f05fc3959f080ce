namespace PDUnit
{
    /// <summary>
    /// One firmware image of firmware/versioninfo.xml: the device type it is for, its part (Type,
    /// the position in the slash-separated device version), version, asset path and upload details.
    /// </summary>
    public class VersionInfo
    {
        public string DeviceType { get; set; }
        public string Vendor { get; set; }
        public int Type { get; set; }
        public string Version { get; set; }
        public string Path { get; set; }
        public int Mod { get; set; }
        public int Hw { get; set; }
        public int Delay { get; set; }
        public VersionInfo VersionCheck { get; set; }
    }
}
