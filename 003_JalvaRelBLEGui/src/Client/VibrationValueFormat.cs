using System;
using System.Globalization;

namespace JalvaRel.BLE.Client
{
    /// <summary>
    /// Vibration readings as shown on the pen pages: fewer decimals as the value grows; "~" for
    /// no value.
    /// </summary>
    public static class VibrationValueFormat
    {
        public static string FormatVibration(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return "~";
            var a = Math.Abs(value);
            return value.ToString(a < 10 ? "0.00" : a < 100 ? "0.0" : "0", CultureInfo.CurrentCulture);
        }

        public static string FormatVibrationAcc(double value)
        {
            return FormatVibration(value);
        }
    }
}
