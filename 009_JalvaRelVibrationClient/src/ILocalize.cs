/*
 * Declares culture get/set operations and the formatting of a date in the Thai Buddhist calendar.
 */
using System.Globalization;

namespace JalvaRel.Vibration.Client
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
        string ThaiBuddhistCalendar(System.DateTime time);
    }
}
