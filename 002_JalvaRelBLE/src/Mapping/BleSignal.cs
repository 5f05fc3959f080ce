namespace JalvaRel.BLE.Mapping
{
    /// <summary>
    /// One raw 16-bit register of an advertisement at a template address.
    /// </summary>
    public class BleSignal
    {
        public ushort Address { get; set; }
        public ushort Value { get; set; }
    }
}
