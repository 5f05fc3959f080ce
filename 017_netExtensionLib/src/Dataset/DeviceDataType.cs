namespace netExtensionLib.Dataset
{
    /// <summary>
    /// Byte-sized device value codes, written as the type byte of a dataset parameter; the same
    /// numbers are used in JalvaRel.Vibration.Data.ProviderDataType.
    /// </summary>
    public enum DeviceDataType : byte
    {
        Float = 0,
        Byte = 1,
        SByte = 2,
        Short = 3,
        UShort = 4,
        Int = 5,
        Uint = 6,
        AsciiString = 7,
        FloatArray = 254,
        ByteArray = 255,
    }
}
