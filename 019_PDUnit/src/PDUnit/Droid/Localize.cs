using System;
using System.Globalization;
using System.Threading;

namespace PDUnit.Droid
{
    /// <summary>
    /// ILocalize for Android: the culture of the device's locale (Java's "en_US" form turned into
    /// .NET's "en-US"), falling back to the language alone, then to English.
    /// </summary>
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            var androidLocale = Java.Util.Locale.Default;
            var netLanguage = ConvertCulture(androidLocale.ToString().Replace("_", "-"));
            try
            {
                return new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                try
                {
                    return new CultureInfo(netLanguage.Split('-')[0]);
                }
                catch (CultureNotFoundException)
                {
                    return new CultureInfo("en");
                }
            }
        }

        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        /// <summary>
        /// The date and time in the Thai Buddhist calendar (year + 543).
        /// </summary>
        public string ThaiBuddhistCalendar(DateTime time)
        {
            var calendar = new ThaiBuddhistCalendar();
            return string.Format(CultureInfo.InvariantCulture, "{0:00}.{1:00}.{2:0000} {3:HH:mm:ss}",
                calendar.GetDayOfMonth(time), calendar.GetMonth(time), calendar.GetYear(time), time);
        }

        /// <summary>
        /// Android language tags that .NET names otherwise (e.g. "in-ID" is "id-ID"); others pass
        /// unchanged.
        /// </summary>
        public static string ConvertCulture(string androidLanguage)
        {
            switch (androidLanguage)
            {
                case "ms-BN":
                case "ms-MY":
                case "ms-SG":
                    return "ms";
                case "in-ID":
                    return "id-ID";
                case "gsw-CH":
                    return "de-CH";
                default:
                    return androidLanguage;
            }
        }
    }
}
