/*
 * Holds enumerations for the F73 readers. FirFilterType is backed by ushort and PDGain by uint. In
 * PDGain the gain steps take 0 to 4, while Undefined and Pending take the two largest uint values.
 */
namespace JalvaRel.IO.F73
{
    public enum ErrorHandlerAction
    {
        None,
        Skip,
        Break
    }

    public enum FirFilterType : ushort
    {
        None,
        BandPass,
        BandStop,
        HighPass,
        LowPass
    }

    /// <summary>
    /// Коэффициент усиления
    /// </summary>
    public enum PDGain : uint
    {
        X1 = 0,
        X2 = 1,
        X4 = 2,
        X8 = 3,
        Auto = 4,
        Undefined = 0xFFFFFFFE,
        Pending = 0xFFFFFFFF
    }

    public enum ReadSignalCase
    {
        ALL,
        FIRST,
        LAST,
        MEASURE
    }
}
