namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// Modbus line settings of the universal sensors, stored as one byte each ("Mb", "Mp", "Ms").
    /// </summary>
    public enum UniversalSettingsBaudrate : byte
    {
        B9600,
        B19200,
        B38400,
        B57600,
        B115200
    }

    public enum UniversalSettingsParity : byte
    {
        None,
        Even,
        Odd
    }

    public enum UniversalSettingsStopBits : byte
    {
        B1,
        B2
    }
}
