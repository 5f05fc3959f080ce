namespace TORROZO.Conversion
{
    /// <summary>
    /// Names and codes written into the DAT header (device, substation) and pattern records
    /// (equipment, test position).
    /// </summary>
    public class LogicalNode
    {
        public string DeviceFirmwareVersion { get; set; }
        public string DeviceManufacturer { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceSerialNo { get; set; }
        public string StandardVersion { get; set; }
        public string SubstationCode { get; set; }
        public string SubstationName { get; set; }
        public string HVEquipmentCode { get; set; }
        public string HVEquipmentName { get; set; }
        public string TestPositionCode { get; set; }
        public string TestPositionName { get; set; }
    }
}
