/*
 * Three settings-page descriptors that differ only in the device type key they report (M10, M35,
 * CBP); all other behaviour comes from UniversaDetails.
 */
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    public class TDM10SettingsPage : UniversaDetails
    {
        public const string KEY = "M10";
        public override string DeviceType => KEY;
    }
    public class TDM35SettingsPage : UniversaDetails
    {
        public const string KEY = "M35";
        public override string DeviceType => KEY;
    }
    public class CBMPDSettingsPage : UniversaDetails
    {
        public const string KEY = "CBP";
        public override string DeviceType => KEY;
    }
}
