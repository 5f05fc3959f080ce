/*
 * Describes one measurement channel as a list of pulses plus its settings, with a holder for
 * derived channel values and a small audio sample container. PdChannel is bound to an owning
 * device and a number at construction. IsEnabled combines a plain flag with a manual override.
 * Setting IsHF always rewrites MeasurementType, unlike DevicePdMatrix, which does so only while
 * the type is DEFAULT. AdditionalChannelParameters starts with NaN for every double and zero
 * pulses, and only code in the same assembly can set its values.
 */
using System.Collections.Generic;

namespace JalvaRel.Data
{
    /// <summary>
    /// Additionally calculated channel parameters.
    /// </summary>
    public sealed class AdditionalChannelParameters
    {
        /// <summary>
        /// Count of pulces at 50Hz grid.
        /// </summary>
        public uint PulseCount { get; internal set; }

        /// <summary>
        /// Local PDI.
        /// </summary>
        public double Pdi { get; internal set; } = double.NaN;

        /// <summary>
        /// Local pulse amplitude.
        /// </summary>
        public double Amplitude { get; internal set; } = double.NaN;

        /// <summary>
        /// Difference between PDI value alarms and N last measurements.
        /// </summary>
        public double PdiTrend { get; internal set; } = double.NaN;

        /// <summary>
        /// Difference between amplitude value alarms and N last measurements.
        /// </summary>
        public double AmplitudeTrend { get; internal set; } = double.NaN;

        /// <summary>
        /// Difference between PDI value alarms and last measurements (backward).
        /// </summary>
        public double PdiJump { get; internal set; } = double.NaN;

        /// <summary>
        /// Difference between amplitude value alarms and last measurements (backward).
        /// </summary>
        public double AmplitudeJump { get; internal set; } = double.NaN;
    }

    /// <summary>
    /// The channel itself is the pulse list, so Count and ToString report how many pulses it holds.
    /// </summary>
    public class PdChannel<T> : List<T>, IPdChannel<T> where T : IComplexPulse
    {
        /// <summary>
        /// Additionally calculated channel parameters.
        /// </summary>
        public AdditionalChannelParameters AdditionalParameters { get; } = new AdditionalChannelParameters();

        /// <summary>
        /// Number can be changed later through its public setter, while Owner's setter is internal.
        /// </summary>
        public PdChannel(int number, IPdDevice<T> owner)
        {
            Owner = owner;
            Number = number;
        }
        public MeasurementTriggerType MeasurementTrigger { get; set; }
        public double StartRead { get; set; }
        private ChannelPhase _channelPhase;
        public ChannelPhase ChannelPhase
        {
            get { return _channelPhase; }
            internal set { _channelPhase = value; }
        }
        private ChannelPhase _channelPhaseUser = ChannelPhase.UNDEFINED;
        public ChannelPhase ChannelPhaseUser
        {
            get
            {
                // Same sticky fallback as in DevicePdMatrix: the first read while unset stores the
                // current ChannelPhase, and a later ChannelPhase change does not show here until
                // UNDEFINED is assigned again.
                if (_channelPhaseUser == ChannelPhase.UNDEFINED)
                    _channelPhaseUser = _channelPhase;
                return _channelPhaseUser;
            }
            set
            {
                _channelPhaseUser = value;
            }
        }
        public IPdDevice<T> Owner { get; internal set; }
        public int Number { get; set; }

        public string Class { get; set; }
        private bool _isEnabled;
        private bool _isManuallyDisabled;
        private bool _isHF;
        private RfmData _reflectogram;
        /// <summary>
        /// Defaults: sensitivity 1, measure length 1, rated voltage 220, noise window 0,
        /// measurement type DEFAULT until IsHF is set.
        /// </summary>
        private float _sens = 1f;
        private double _measureLength = 1d;
        private float _ratedVoltage = 220f;
        private MeasurementType _measurementType = MeasurementType.DEFAULT;
        private bool? _pdExpertForce120Shift;
        private byte _noiseLevelWindow = 0;

        public bool IsEnabled
        {
            get
            {
                // A manual disable wins: while IsManuallyDisabled is true this reads false
                // whatever _isEnabled holds. Clearing the manual flag brings back the stored
                // value. Setting IsEnabled to true does not clear the manual flag.
                if (_isManuallyDisabled)
                    return false;
                return _isEnabled;
            }
            set { _isEnabled = value; }
        }

        public bool IsManuallyDisabled
        {
            get { return _isManuallyDisabled; }
            set { _isManuallyDisabled = value; }
        }

        public float Sens
        {
            get
            {
                return _sens;
            }
            set
            {
                _sens = value;
            }
        }

        /// <summary>
        /// Nullable and kept apart from Sens; nothing here copies one into the other.
        /// </summary>
        public float? SensDefault { get; set; }

        public double MeasureLength
        {
            get
            {
                return _measureLength;
            }
            set
            {
                _measureLength = value;
            }
        }

        public double ScaleFactor { get; set; }

        public double ScaleBase { get; set; }

        public bool IsHF
        {
            get
            {
                return _isHF;
            }
            set
            {
                _isHF = value;
                // Every assignment overwrites MeasurementType with HF or UHF and discards an
                // earlier explicit type, so a different type has to be set after IsHF.
                if (_isHF)
                    _measurementType = MeasurementType.HF;
                else
                    _measurementType = MeasurementType.UHF;
            }
        }
        public float RatedVoltage
        {
            get
            {
                return _ratedVoltage;
            }
            set
            {
                _ratedVoltage = value;
            }
        }

        public override string ToString()
        {
            // Example result: "#3; Count: 120 (enabled: False)", using the IsEnabled getter with
            // the manual override applied.
            return string.Format("#{0}; Count: {1} (enabled: {2})", Number, Count, IsEnabled);
        }

        public MeasurementType MeasurementType
        {
            get
            {
                return _measurementType;
            }
            set
            {
                _measurementType = value;
            }
        }

        public RfmData Reflectogram
        {
            get { return _reflectogram; }
            set { _reflectogram = value; }
        }

        /// <summary>
        /// Nullable, so null is a third state beside true and false; only code in the same assembly
        /// can set it.
        /// </summary>
        public bool? PdExpertForce120Shift
        {
            get { return _pdExpertForce120Shift; }
            internal set { _pdExpertForce120Shift = value; }
        }

        /// <summary>
        /// Internal setter: only code in the same assembly can change the window.
        /// </summary>
        public byte NoiseLevelWindow
        {
            get { return _noiseLevelWindow; }
            internal set
            {
                _noiseLevelWindow = value;
            }
        }

        public double? NoiseLevelUser { get; set; }

        public float? ActualPulseCount { get; set; }

        public AudioPD Audio { get; set; }
    }

    public partial class AudioPD
    {
        /// <summary>
        /// Raw 16-bit samples kept as given; Freq is stored alongside them without checks.
        /// </summary>
        public short[] Samples { get; set; }
        public int Freq { get; set; }
    }
}
