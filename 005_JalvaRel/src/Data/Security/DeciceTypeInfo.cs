using System.Xml.Serialization;

namespace JalvaRel.Data.Security
{
    /// <summary>
    /// One AES key of a keystore: for a device type (DeviceType) and, when DeviceId is set, for one
    /// device of it. Timestamp (ticks) tells the newer of two entries when keystores are merged.
    /// </summary>
    public class DeciceTypeInfo
    {
        public string DeviceId { get; set; }
        public string DeviceType { get; set; }
        public byte[] Key { get; set; }
        public long Timestamp { get; set; }

        [XmlIgnore]
        public bool HasDeviceId => !string.IsNullOrEmpty(DeviceId);
    }
}
