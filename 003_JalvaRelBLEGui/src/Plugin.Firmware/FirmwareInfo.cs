using System.Xml.Serialization;

namespace Plugin.Firmware
{
    /// <summary>
    /// A firmware version: of a device type (DeviceId, the template key), as the app ships it
    /// (firmware/versioninfo.xml names File under the assets' firmware folder) or as a device
    /// reports it. Raw holds an image to send as it is.
    /// </summary>
    public class FirmwareInfo
    {
        public string DeviceId { get; set; }
        public string Version { get; set; }
        public string File { get; set; }

        [XmlIgnore]
        public byte[] Raw { get; set; }
    }
}
