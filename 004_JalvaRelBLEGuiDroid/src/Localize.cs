using System;
using System.Globalization;
using System.Threading;
using JalvaRel.Vibration.Client;

namespace JalvaRel.BLE.Gui.Droid
{
    /// <summary>
    /// ILocalize for Android: the culture of the device's locale (Java's "en_US" form turned into
    /// .NET's "en-US"), falling back to the language alone, then to English.
    /// </summary>
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            var netLanguage = Java.Util.Locale.Default.ToString().Replace("_", "-");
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

        /// <summary>The date and time in the Thai Buddhist calendar (year + 543).</summary>
        public string ThaiBuddhistCalendar(DateTime time)
        {
            var calendar = new ThaiBuddhistCalendar();
            return string.Format(CultureInfo.InvariantCulture, "{0:00}.{1:00}.{2:0000} {3:HH:mm:ss}",
                calendar.GetDayOfMonth(time), calendar.GetMonth(time), calendar.GetYear(time), time);
        }
    }
}
