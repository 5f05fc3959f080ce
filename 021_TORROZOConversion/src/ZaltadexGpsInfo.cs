using System.Runtime.InteropServices;

namespace TORROZO.Conversion
{
    /// <summary>
    /// Position of the test point written into the pattern records (24 bytes); Undefined() marks
    /// a point without coordinates.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ZaltadexGpsInfo
    {
        public double Latitude;
        public double Longitude;
        public double Altitude;

        public static ZaltadexGpsInfo Undefined()
        {
            return new ZaltadexGpsInfo { Latitude = double.NaN, Longitude = double.NaN, Altitude = double.NaN };
        }
    }
}
