namespace JalvaRel.BLE
{
    /// <summary>
    /// One advertisement as the scanner received it: manufacturer data, signal strength, sender.
    /// </summary>
    public class BleData
    {
        public byte[] Payload { get; set; }
        public int Rssi { get; set; }
        public byte[] Address { get; set; }
        public string DeviceName { get; set; }
    }
}
