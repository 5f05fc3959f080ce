using System.Globalization;

namespace PDUnit
{
    /// <summary>
    /// Coordinates stored as text in the dataset attributes (L_LAT, L_LNG, L_ALT).
    /// </summary>
    public static class LocationService
    {
        /// <summary>A coordinate written with '.' as the separator; throws when the text is no number.</summary>
        public static double StingToDouble(string value)
        {
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
