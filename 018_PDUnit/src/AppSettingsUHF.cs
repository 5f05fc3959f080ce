using System.Xml.Serialization;
using JalvaRel.BLE.Gui;

namespace PDUnit
{
    /// <summary>
    /// UHF measurement settings: the internal filter band and the plot scale (dBm).
    /// </summary>
    public class AppSettingsUHF : AppSettingsBase
    {
        /// <summary>
        /// Band labels in MHz, as the enum members name them.
        /// </summary>
        public static string GetBand(UHFFilter value)
        {
            switch (value)
            {
                case UHFFilter.F440_1500:
                    return "440 - 1500 " + Translate.Get("MHz");
                case UHFFilter.F1000_1500:
                    return "1000 - 1500 " + Translate.Get("MHz");
                case UHFFilter.F440_700:
                    return "440 - 700 " + Translate.Get("MHz");
                default:
                    return value.ToString();
            }
        }

        private EnumWrapper<UHFFilter> _band = EnumWrapper<UHFFilter>.Create(UHFFilter.F440_1500, GetBand);
        /// <summary>
        /// Setup reattaches the label formatter to a loaded or assigned wrapper.
        /// </summary>
        public EnumWrapper<UHFFilter> Band { get { return _band; } set { _band = value; _band.Setup(GetBand); OnPropertyChanged(nameof(Band)); } }

        private ScaleSettings _scale = new ScaleSettings { Min = -80, Max = 0 };
        public ScaleSettings Scale { get { return _scale; } set { _scale = value; OnPropertyChanged(nameof(Scale)); } }
    }
}
