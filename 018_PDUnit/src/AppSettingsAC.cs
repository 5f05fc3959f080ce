/*
 * Holds the AC measurement settings that the app serializes to XML and binds to its UI, plus a
 * check that a chosen frequency band is usable. Each settable property stores a backing field and
 * then raises OnPropertyChanged under its own name. Enum-wrapped properties reattach their label
 * function on every assignment, including when XmlSerializer sets them during load. ACBandCheck
 * turns both band enums into kHz numbers so they can be compared.
 */
using System;
using System.Xml.Serialization;
using JalvaRel.BLE.Gui;
using JalvaRel.Engine.Fir;

namespace PDUnit
{
    public class AppSettingsAC : AppSettingsBase
    {
        /// <summary>
        /// Maps a unit to its translated label; any value without its own case falls back to the
        /// enum member's name.
        /// </summary>
        private static string GetUnits(SettingsUnitsAC value)
        {
            switch (value)
            {
                case SettingsUnitsAC.mV:
                    return Translate.Get(Translate.Get("Mv"));

                case SettingsUnitsAC.dBmkV:
                    return Translate.Get(Translate.Get("dBmkV"));

                default:
                    return value.ToString();
            }
        }

        /// <summary>
        /// The three AA thresholds start from the same pair of values, which differs from the AE
        /// pair.
        /// </summary>
        public ThresholdValue ThresholdAA { get; set; } = new ThresholdValue(8, 15);

        public ThresholdValue ThresholdAAParabolic { get; set; } = new ThresholdValue(8, 15);

        public ThresholdValue ThresholdAAFlexible { get; set; } = new ThresholdValue(8, 15);

        public ThresholdValue ThresholdAE { get; set; } = new ThresholdValue(1, 3);

        private FirFilterSettings _fir = new FirFilterSettings
        {
            CutoffLow = 40000,
            CutoffHigh = 120000
        };

        public FirFilterSettings Fir { get { return _fir; } set { _fir = value; OnPropertyChanged(nameof(Fir)); } }

        /// <summary>
        /// Read-only and derived, so XmlSerializer skips it; it is false when Fir is null or its
        /// type is None.
        /// </summary>
        public bool IsFirEnabled { get { return Fir != null && Fir.Type.Value != FirType.None; } }

        private bool _autoGain = true;

        public bool AutoGain 
        { 
            get 
            { 
                return _autoGain; 
            }
            set 
            { 
                _autoGain = value; 
                // ManualGainEnabled is derived from AutoGain and has no setter of its own, so it
                // is announced here as well; otherwise a binding on it would keep its old value.
                OnPropertyChanged(nameof(AutoGain)); 
                OnPropertyChanged(nameof(ManualGainEnabled)); 
            } 
        }

        /// <summary>
        /// Derived state is not persisted; it is always recomputed from AutoGain.
        /// </summary>
        [XmlIgnore]
        public bool ManualGainEnabled { get { return !AutoGain; } }

        private EnumWrapper<SettingsUnitsAC> _units = EnumWrapper<SettingsUnitsAC>.Create(SettingsUnitsAC.mV, GetUnits);
        /// <summary>
        /// A wrapper assigned from outside gets GetUnits attached here, so its label text stays the
        /// same as the default instance's.
        /// </summary>
        public EnumWrapper<SettingsUnitsAC> Units { get { return _units; } set { _units = value; _units.Setup(GetUnits); OnPropertyChanged(nameof(Units)); } }

        private bool _audio;
        public bool Audio { get { return _audio; } set { _audio = value; OnPropertyChanged(nameof(Audio)); } }

        private bool _externalSensor;
        public bool ExternalSensor { get { return _externalSensor; } set { _externalSensor = value; OnPropertyChanged(nameof(ExternalSensor)); } }

        private ushort _holdOff = 25;
        public ushort HoldOff { get { return _holdOff; } set { _holdOff = value; OnPropertyChanged(nameof(HoldOff)); } }

        /// <summary>
        /// The start of the band uses the High enum and the end uses the Low enum; the defaults (10
        /// kHz to 500 kHz) pass IsAllowed because 10 &lt; 500.
        /// </summary>
        private EnumWrapper<ACFreqBandHigh> _fStart = EnumWrapper<ACFreqBandHigh>.Create(ACFreqBandHigh.F10, GetACFreqBandHigh);
        public EnumWrapper<ACFreqBandHigh> FStart { get { return _fStart; } set { _fStart = value; _fStart.Setup(GetACFreqBandHigh); OnPropertyChanged(nameof(FStart)); } }

        private EnumWrapper<ACFreqBandLow> _fEnd = EnumWrapper<ACFreqBandLow>.Create(ACFreqBandLow.F500, GetACFreqBandLow);
        public EnumWrapper<ACFreqBandLow> FEnd { get { return _fEnd; } set { _fEnd = value; _fEnd.Setup(GetACFreqBandLow); OnPropertyChanged(nameof(FEnd)); } }


        private bool _filterEnabled = true;

        /// <summary>
        /// Not persisted, so the field initializer sets it to true again on every newly built or
        /// loaded instance.
        /// </summary>
        [XmlIgnore]
        public bool FilterEnabled { get { return _filterEnabled; } set { _filterEnabled = value; OnPropertyChanged(nameof(FilterEnabled)); } }

        /// <summary>
        /// Label is the numeric kHz value followed by the translated unit; unlisted values fall
        /// back to the enum name.
        /// </summary>
        public static string GetACFreqBandHigh(ACFreqBandHigh value)
        {
            switch (value)
            {
                case ACFreqBandHigh.F10:
                    return "10 " + Translate.Get("KHz");

                case ACFreqBandHigh.F20:
                    return "20 " + Translate.Get("KHz");

                case ACFreqBandHigh.F30:
                    return "30 " + Translate.Get("KHz");

                case ACFreqBandHigh.F50:
                    return "50 " + Translate.Get("KHz");

                case ACFreqBandHigh.F100:
                    return "100 " + Translate.Get("KHz");

                default:
                    return value.ToString();
                    
            }
        }

        /// <summary>
        /// Same labelling scheme as GetACFreqBandHigh, but for the end of the band.
        /// </summary>
        public static string GetACFreqBandLow(ACFreqBandLow value)
        {
            switch (value)
            {
                case ACFreqBandLow.F50:
                    return "50 " + Translate.Get("KHz");

                case ACFreqBandLow.F100:
                    return "100 " + Translate.Get("KHz");

                case ACFreqBandLow.F200:
                    return "200 " + Translate.Get("KHz");

                case ACFreqBandLow.F300:
                    return "300 " + Translate.Get("KHz");

                case ACFreqBandLow.F500:
                    return "500 " + Translate.Get("KHz");

                default:
                    return value.ToString();
            }
        }

        /// <summary>
        /// Starts at 0 until it is set.
        /// </summary>
        private double _sensorGain;
        public double SensorGain { get { return _sensorGain; } set { _sensorGain = value; OnPropertyChanged(nameof(SensorGain)); } }

        /// <summary>
        /// Both scale ranges start at 0 to 100.
        /// </summary>
        private ScaleSettings _scale = new ScaleSettings { Min = 0, Max = 100, Min1 = 0, Max1 = 100 };
        public ScaleSettings Scale { get { return _scale; } set { _scale = value; OnPropertyChanged(nameof(Scale)); } }
    }

    static class ACBandCheck
    {
        /// <summary>
        /// Allowed only when the start frequency is strictly below the end frequency. For example,
        /// High F50 with Low F100 gives 50 &lt; 100, so it is true; High F50 with Low F50 gives 50
        /// &lt; 50, so it is false.
        /// </summary>
        public static bool IsAllowed(ACFreqBandLow l, ACFreqBandHigh h)
        {
            var maxLow = GetMax(l);
            var minHigh = GetMin(h);

            return minHigh < maxLow;
        }

        public static int GetMax(ACFreqBandLow l)
        {
            // An enum value without a case leaves 0, so the pair can never pass IsAllowed, because
            // every start value is at least 0.
            var res = 0;

            switch (l)
            {
                case ACFreqBandLow.F50:
                    res = 50;
                    break;

                case ACFreqBandLow.F100:
                    res = 100;
                    break;

                case ACFreqBandLow.F200:
                    res = 200;
                    break;

                case ACFreqBandLow.F300:
                    res = 300;
                    break;

                case ACFreqBandLow.F500:
                    res = 500;
                    break;
            }

            return res;
        }

        public static int GetMin(ACFreqBandHigh h)
        {
            // An unlisted start value yields 0, so it passes IsAllowed against any listed end
            // value.
            int res = 0;

            switch (h)
            {
                case ACFreqBandHigh.F10:
                    res = 10;
                    break;

                case ACFreqBandHigh.F20:
                    res = 20;
                    break;

                case ACFreqBandHigh.F30:
                    res = 30;
                    break;

                case ACFreqBandHigh.F50:
                    res = 50;
                    break;

                case ACFreqBandHigh.F100:
                    res = 100;
                    break;
            }

            return res;
        }
    }
}
