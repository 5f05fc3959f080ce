namespace TORROZO.Conversion
{
    /// <summary>
    /// Measurement kind of a task. The app stores its own measurement codes here by value (a byte
    /// cast both ways), so only the providers' own kinds are named; they sit above the app's codes.
    /// </summary>
    public enum TaskXmlType : byte
    {
        Undefined = 0,
        Total = 200,
        TotalN = 201,
        Radiation = 202,
        Brush = 203,
        Capacitor = 204,
        Grid = 205,
        BJBCFXRW = 206,
        DIDaoQRW = 207
    }
}
