/*
 * Describes the measuring device and its test site. The four device fields start with fixed
 * defaults, and the site and equipment fields start null. Having no JSON attributes, it serializes
 * under its property names.
 */
namespace TORROZO.Conversion.Zaltadex
{
    public class DeviceInfoZaltadex
    {
        public string DeviceManufacturer { get; set; } = "TORROZO";
        public string DeviceModel { get; set; } = "PD700";
        public string DeviceFirmwareVersion { get; set; } = "1.0.0.0";
        public string StandardVersion { get; set; } = "1.0.0.0";
        /// <summary>
        /// Site and equipment codes and names have no default, so they stay null unless the caller
        /// sets them.
        /// </summary>
        public string SubstationCode { get; set; }
        public string SubstationName { get; set; }
        public string HVEquipmentCode { get; set; }
        public string HVEquipmentName { get; set; }
        public string TestPositionCode { get; set; }
        public string TestPositionName { get; set; }
    }
}
