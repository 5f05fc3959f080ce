namespace JalvaRel.BLE.Mapping
{
    /// <summary>
    /// How a signal's raw registers read: 16-bit types take one register, 32-bit types two
    /// (low word at the signal's address, high word at the next).
    /// </summary>
    public enum SignalDataType : byte
    {
        UInt16 = 0x00,
        Int16 = 0x01,
        UInt32 = 0x02,
        Int32 = 0x03,
        Float = 0x04
    }
}
