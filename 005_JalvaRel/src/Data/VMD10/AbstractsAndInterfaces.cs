/*
 * Turns a raw PD measurement record into channel and pulse objects, and holds the
 * marshal-compatible structures around it. GetPdChannelCollection first builds six PdChannel
 * objects from the stored parameters. It then slices the raw pulse bytes into stPDPulseInfo
 * records and wraps each in a VmdPulseWrapper. That constructor reads the owning channel's scale
 * settings to compute amplitude and phase, so channels must be configured before pulses are
 * created. stCalibrationCoef and stPulsesNumber expose fixed-size marshalled arrays through
 * properties that pick out fixed index ranges.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace JalvaRel.Data.VMD10
{
	/// <summary>
	/// Sequential layout with Pack = 4 and the ByValArray sizes fix the marshalled byte layout, so
	/// changing field order or any SizeConst changes that layout. The array fields have no
	/// initializers: on an instance created with new they are null, and the array-backed properties
	/// throw until the arrays are assigned.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	[DisplayName("Calibrations")]
	public class stCalibrationCoef
	{
		/// <summary>
		/// Nine current coefficients in three ranges of three: indices 0-2, 3-5 and 6-8 back
		/// ICoef_Diap1, ICoef_Diap2 and ICoef_Diap3.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
		float[] _ICoef;                    /**< Коэффициенты токовых каналов ИН-1..9 */
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		float[] _UCoef;                 /**< Коэффициенты в каналах напряжения U1..3 */


		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		float[] _Delta;                    /**< отн. угол 120гр. [ MZ_PERIODS_50Hz / MZ_PERIODS_60Hz ] */
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		float[] _DeltaReverse;                /**< отн. угол обратный 120гр. [ MZ_PERIODS_50Hz / MZ_PERIODS_60Hz ] */
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		float[] _DeltaZero;                    /**< отн. угол 0гр. [ MZ_PERIODS_50Hz / MZ_PERIODS_60Hz ] */
		/// <summary>
		/// Six values: indices 0-2 are for 50 Hz and 3-5 for 60 Hz, as AbsShift_0_50 and
		/// AbsShift_0_60 read them.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		float[] _AbsShift_0;                /**< Абсол. угол 0гр. [ MZ_PERIODS_50Hz / MZ_PERIODS_60Hz ] */

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		float[] _AbsShift_90;            /**< Абсол. угол 120гр. [ MZ_PERIODS_50Hz / MZ_PERIODS_60Hz ] */
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		float[] _AbsShift_m90;        /**< Абсол. угол обратный 120гр. [ MZ_PERIODS_50Hz / MZ_PERIODS_60Hz ] */

		/// <summary>
		/// Контрольная сумма
		/// </summary>
		private ushort _crc; /**< контрольная сумма */

		/// <summary>
		/// Коэффициенты токовых каналов, 1-й диапазон, 3 значения
		/// </summary>
		[DisplayName("Current coefs, 1 diapason")]
		[Category("RMS")]
		[Description("Coef")]
		public System.Collections.Generic.List<float> ICoef_Diap1
		{
			// The getter returns a new list each time, so editing that list changes nothing.
			// Changes must go back through the setter, which copies only value[0] to value[2],
			// ignores extra items and throws on fewer than three.
			get { return new float[] { _ICoef[0], _ICoef[1], _ICoef[2] }.ToList(); }
			set
			{
				_ICoef[0] = value[0];
				_ICoef[1] = value[1];
				_ICoef[2] = value[2];
			}
		}
		/// <summary>
		/// Коэффициенты токовых каналов, 2-й диапазон, 3 значения
		/// </summary>
		[DisplayName("Current coefs, 2 diapason")]
		[Category("RMS")]
		[Description("Coef")]
		public System.Collections.Generic.List<float> ICoef_Diap2
		{
			get { return new float[] { _ICoef[3], _ICoef[4], _ICoef[5] }.ToList(); }
			set
			{
				_ICoef[3] = value[0];
				_ICoef[4] = value[1];
				_ICoef[5] = value[2];
			}
		}
		/// <summary>
		/// Коэффициенты токовых каналов, 3-й диапазон, 3 значения
		/// </summary>
		[DisplayName("Current coefs, 3 diapason")]
		[Category("RMS")]
		[Description("Coef")]
		public System.Collections.Generic.List<float> ICoef_Diap3
		{
			get { return new float[] { _ICoef[6], _ICoef[7], _ICoef[8] }.ToList(); }
			set
			{
				_ICoef[6] = value[0];
				_ICoef[7] = value[1];
				_ICoef[8] = value[2];
			}
		}

		/// <summary>
		///	Коэффициенты каналов напряжения U1..3
		/// </summary>
		[DisplayName("Voltage coefs")]
		[Category("RMS")]
		[Description("Coef")]
		public System.Collections.Generic.List<float> UCoef
		{
			get { return _UCoef.ToList(); }
			// Unlike the range setters, this replaces the whole array with a copy of the list, so
			// the array's length follows the list.
			set { _UCoef = value.ToArray(); }
		}

		/// <summary>
		/// отн. угол, 120 град, 50 Гц
		/// </summary>
		[DisplayName("Rel angle, 120 degr")]
		[Category("50Hz")]
		[Description("degr.")]
		public float Delta_50 { get { return _Delta[0]; } set { _Delta[0] = value; } }

		/// <summary>
		/// отн. угол, 120 град, 60 Гц
		/// </summary>
		[DisplayName("Rel angle, 120 degr")]
		[Category("60Hz")]
		[Description("degr.")]
		public float Delta_60 { get { return _Delta[1]; } set { _Delta[1] = value; } }

		/// <summary>
		/// отн. угол обратный, 120 град, 50 Гц
		/// </summary>
		[DisplayName("Rel angle reverse, 120 degr")]
		[Category("50Hz")]
		[Description("degr.")]
		public float DeltaReverse_50 { get { return _DeltaReverse[0]; } set { _DeltaReverse[0] = value; } }
		/// <summary>
		/// отн. угол обратный, 120 град, 60 Гц
		/// </summary>
		[DisplayName("Rel angle reverse, 120 degr")]
		[Category("60Hz")]
		[Description("degr.")]
		public float DeltaReverse_60 { get { return _DeltaReverse[1]; } set { _DeltaReverse[1] = value; } }

		/// <summary>
		/// отн. угол, 0 град, 50 Гц
		/// </summary>
		[DisplayName("Rel angle, 0 degr")]
		[Category("50Hz")]
		[Description("degr.")]
		public float DeltaZero_50 { get { return _DeltaZero[0]; } set { _DeltaZero[0] = value; } }
		/// <summary>
		/// отн. угол, 0 град, 60 Гц
		/// </summary>
		[DisplayName("Rel angle, 0 degr")]
		[Category("60Hz")]
		[Description("degr.")]
		public float DeltaZero_60 { get { return _DeltaZero[1]; } set { _DeltaZero[1] = value; } }

		/// <summary>
		/// Aбсол. угол, 0гр, [ MZ_PERIODS_50Hz ], каналы ИН1..3
		/// </summary>
		[DisplayName("Abs angle, 0 degr")]
		[Category("50Hz")]
		[Description("sec")]
		public System.Collections.Generic.List<float> AbsShift_0_50 { get { return new float[] { _AbsShift_0[0], _AbsShift_0[1], _AbsShift_0[2] }.ToList(); } set { _AbsShift_0[0] = value[0]; _AbsShift_0[1] = value[1]; _AbsShift_0[2] = value[2]; } }
		/// <summary>
		/// Aбсол. угол, 0гр, [ MZ_PERIODS_60Hz ], каналы ИН1..3
		/// </summary>
		[DisplayName("Abs angle, 0 degr")]
		[Category("60Hz")]
		[Description("sec")]
		public System.Collections.Generic.List<float> AbsShift_0_60 { get { return new float[] { _AbsShift_0[3], _AbsShift_0[4], _AbsShift_0[5] }.ToList(); } set { _AbsShift_0[3] = value[0]; _AbsShift_0[4] = value[1]; _AbsShift_0[5] = value[2]; } }

		/// <summary>
		/// Контрольная сумма
		/// </summary>
		public ushort Crc
		{
			get
			{
				return _crc;
			}

			set
			{
				_crc = value;
			}
		}
	}

    /// <summary>
    /// Pairs the registration parameters with the PD setup parameters; both properties pass values
    /// through unchanged.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    [DisplayName("Обобщённые параметры регистрации")]
    public class ExecContextStruct
    {
        private stParametersRegistration _regParams;
        private stPDSetupInfo _pDSetupParams;

        [DisplayName("Параметры регистрации")]
        public stParametersRegistration RegParams { get => _regParams; set => _regParams = value; }
        [DisplayName("Параметры регистрации ЧР")]
        public stPDSetupInfo PDSetupParams { get => _pDSetupParams; set => _pDSetupParams = value; }
    }

    public static class PdDataConverter
    {
        /// <summary>
        /// Marshalled size of one pulse record, used as the byte stride through the raw pulse
        /// buffer.
        /// </summary>
        private static int pulseSize = Marshal.SizeOf(typeof(stPDPulseInfo));

        public static IPdDevice<IComplexPulse> GetPdChannelCollection(
            this stPDMeasurementFull full)
        {
            var channels = new PdChannelCollection<IComplexPulse> { MaxChannels = 6, PhaseShift = full.PDMeasurementSave.PDSetupInfo.PhShift };
            // Period in the reciprocal unit of Frequency; for example, 50 gives 0.02.
            channels.Period = 1f / full.PDMeasurementSave.PDParameters.Frequency;

            var startPulseFrom = 0;
            for (var i = 0; i < channels.MaxChannels; i++)
            {
                // Channels 0-2 use StopRead1 and channels 3-5 use StopRead2, scaled by 0.001.
                // PDSource 0 or 2 marks a channel as HF, and DBBase is scaled by 0.01.
                var channel = new PdChannel<IComplexPulse>(i, channels)
                {
                    IsEnabled = full.PDMeasurementSave.PDParameters.Channels[i],
                    IsHF = full.PDMeasurementSave.PDParameters.Param[i].PDSource == 2 || full.PDMeasurementSave.PDParameters.Param[i].PDSource == 0,
                    ChannelPhase = (JalvaRel.Data.ChannelPhase)full.PDMeasurementSave.PDParameters.Param[i].CHPhase,
                    MeasureLength = i >= 3 ? full.PDMeasurementSave.PDParameters.StopRead2 * 0.001 : full.PDMeasurementSave.PDParameters.StopRead1 * 0.001,
                    ScaleBase = full.PDMeasurementSave.PDParameters.Param[i].DBBase * 0.01,
                    ScaleFactor = full.PDMeasurementSave.PDParameters.Param[i].Coeff,
                    Sens = full.PDMeasurementSave.PDParameters.Param[i].ChannelSensitivity,
                    RatedVoltage = full.PDMeasurementSave.PDParameters.Param[i].RatedVoltage
                };
                // HF channels divide the coefficient by 100000 and drop the base; other channels
                // divide by 1000. Coeff = 250 therefore gives 0.0025 or 0.25. VmdPulseWrapper
                // computes amplitude as ScaleBase + raw * ScaleFactor from these values.
                if (channel.IsHF)
                {
                    channel.ScaleFactor /= 100000d;
                    channel.ScaleBase = 0d;
                }
                else
                {
                    channel.ScaleFactor /= 1000d;
                }
                channels.Add(i, channel);
            }
            // Raw pulses are stored tick by tick, six records per tick in channel order. The
            // record for tick i and channel j therefore starts at byte (i * 6 + j) * pulseSize.
            // TotalPulsesCount is the number of ticks, not the number of single records.
            for (var i = 0; i < full.PDMeasurementSave.PulsesNumber.TotalPulsesCount; i++)
            {
                for (var j = 0; j < channels.MaxChannels; j++)
                {
                    var tickPulse = new VmdPulseWrapper(Extensions.Deserialize<stPDPulseInfo>(full.Pulses.GetRange(startPulseFrom, pulseSize)), full, channels[j]);
                    channels[j].Add(tickPulse);
                    startPulseFrom += pulseSize;
                }
            }
            return channels;
        }

        /// <summary>
        /// Copies length items starting at index into a new array; Array.Copy throws if the range
        /// runs past the end of the source.
        /// </summary>
        public static T[] GetRange<T>(T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        /// <summary>
        /// Maps the six phase codes to 0, 120, 240, 60, 180 and 300 degrees, the same angles the
        /// VmdPulseWrapper constructor uses; any other code gives 0.
        /// </summary>
        public static double GetChannelPhaseShift(ushort chPhase)
        {
            switch (chPhase)
            {
                case 0:
                    {
                        return 0.0;
                    }
                case 1:
                    {
                        return 120.0;
                    }
                case 2:
                    {
                        return 240.0;
                    }
                case 3:
                    {
                        return 60.0;
                    }
                case 4:
                    {
                        return 180.0;
                    }
                case 5:
                    {
                        return 300.0;
                    }
                default:
                    {
                        return 0.0;
                    }
            }
        }
    }
    public class VmdPulseWrapper : IComplexPulse, IPhaseChange
    {
        /// <summary>
        /// With Base = 0 and Factor = 1, both IsHF choices in the amplitude call pick the same
        /// constant, so amplitude reduces to ScaleBase + raw * ScaleFactor.
        /// </summary>
        private const double Base = 0;
        private const double Factor = 1;
        /// <summary>
        /// Scale applied to TimeDelay before it is added to millisecond times.
        /// </summary>
        private static readonly double msFactor = Math.Pow(10, -5);
        private readonly stPDPulseInfo _pulse;
        private double _additionalShift;
        private double _phase;
        private double _actualTimeOfArrival;
        private double _actualAmplitude;
        private FilterState _filterState;

        /// <summary>
        /// _pulse is assigned before the shift is computed because TimeOfArrival, Polarity and the
        /// amplitudes all read it.
        /// </summary>
        public VmdPulseWrapper(stPDPulseInfo pulse, stPDMeasurementFull full, PdChannel<IComplexPulse> channel)
        {
            Owner = channel;
            _pulse = pulse;
            // Time from the start of the read window: StartRead1 for channels 0-2, StartRead2
            // otherwise. A negative value is wrapped by adding one period in ms, 1000 / Frequency.
            var shift = TimeOfArrival - (channel.Number < 3 ? full.PDMeasurementSave.PDParameters.StartRead1 : full.PDMeasurementSave.PDParameters.StartRead2);

            if (shift < 0)
                shift = 1000.0 / full.PDMeasurementSave.PDParameters.Frequency + shift;

            // calibrate converts the setup phase shift into ms of one period, and fixShift does
            // the same for the channel's phase angle. Both are subtracted, and one period is added
            // back if the result is negative. Example at 50 Hz, a 20 ms period: TimeOfArrival 3
            // and StartRead 5 give -2, wrapped to 18. PhShift 36 gives calibrate 2, and phase B
            // gives fixShift 6.667. The shift is then 9.333 ms, and with zero delay the phase is
            // 9.333 * 50 / 1000 * 360 = 168 degrees.
            var calibrate = 1000.0 / full.PDMeasurementSave.PDParameters.Frequency * full.PDMeasurementSave.PDSetupInfo.PhShift / 360.0;
            var fixShift = 0.0;

            switch (channel.ChannelPhase)
            {
                case ChannelPhase.A:
                    fixShift = 1000.0 / full.PDMeasurementSave.PDParameters.Frequency * 0.0 / 360.0;
                    break;
                case ChannelPhase.B:
                    fixShift = 1000.0 / full.PDMeasurementSave.PDParameters.Frequency * 120.0 / 360.0;
                    break;
                case ChannelPhase.C:
                    fixShift = 1000.0 / full.PDMeasurementSave.PDParameters.Frequency * 240.0 / 360.0;
                    break;
                case ChannelPhase.AB:
                    fixShift = 1000.0 / full.PDMeasurementSave.PDParameters.Frequency * 60.0 / 360.0;
                    break;
                case ChannelPhase.AC:
                    fixShift = 1000.0 / full.PDMeasurementSave.PDParameters.Frequency * 180.0 / 360.0;
                    break;
                case ChannelPhase.BC:
                    fixShift = 1000.0 / full.PDMeasurementSave.PDParameters.Frequency * 300.0 / 360.0;
                    break;
                default:
                    fixShift = 0.0;
                    break;
            }

            shift = shift - calibrate - fixShift;
            if (shift < 0) shift = 1000.0 / full.PDMeasurementSave.PDParameters.Frequency + shift;
            // The phase is taken modulo 360 after the delay is added. ActualTimeOfArrival uses the
            // raw arrival time plus delay, without the window, calibration or phase offsets.
            shift = shift + pulse.TimeDelay * msFactor;
            //фаза импульса по расчёту
            _phase = shift * full.PDMeasurementSave.PDParameters.Frequency / 1000.0 * 360 % 360;
            //амплитуда расчётная
            _actualAmplitude = GetAmpl(Polarity == 1 ? PosAmpl : NegAmpl, channel.ScaleBase + (channel.IsHF ? Base : Base), channel.ScaleFactor * (channel.IsHF ? Factor : Factor));
            //время прихода импульса с учётом задержки
            _actualTimeOfArrival = _pulse.TimeOfArrival + pulse.TimeDelay * msFactor;
        }

        private static double GetAmpl(double value, double scaleBase, double scaleFactors)
        {
            return scaleBase + value * scaleFactors;
        }

        /// <summary>
        /// Пиковое значение импульса положительной полярности
        /// </summary>
        public short PosAmpl
        {
            get { return _pulse.PosAmpl; }
        }

        /// <summary>
        /// Пиковое значение импульса отрицательной полярности
        /// </summary>
        public short NegAmpl
        {
            get { return _pulse.NegAmpl; }
        }

        public ushort Polarity
        {
            // The stored word is masked with 0xEFFF, which clears one bit before use. The
            // constructor picks PosAmpl only when the masked value equals 1, and NegAmpl
            // otherwise.
            get { return (ushort)(_pulse.Polarity & (ushort)0xEFFF); }
        }

        public ushort PDChannel
        {
            get { return _pulse.PDChannel; }
        }

        /// <summary>
        /// Частота положительного импульса
        /// </summary>
        public float PosFreq
        {
            // Stored value times 10; NegFreq and Duration are scaled the same way.
            get { return _pulse.PosFreq * 10.0f; }
        }

        /// <summary>
        /// Частота отрицательного импульса
        /// </summary>
        public float NegFreq
        {
            get { return _pulse.NegFreq * 10.0f; }
        }

        public float TimeDelay
        {
            get { return _pulse.TimeDelay; }
        }

        public float Duration
        {
            get { return _pulse.Duration * 10.0f; }
        }

        public ushort TriggerDelayHF
        {
            get { return _pulse.TriggerDelayHF; }
        }

        public ushort TriggerDelayUHF
        {
            get { return _pulse.TriggerDelayUHF; }
        }

        /// <summary>
        /// Время прихода в мс в границах цикла
        /// </summary>
        public double TimeOfArrival
        {
            get { return _pulse.TimeOfArrival; }
        }

        public double AdditionalShift
        {
            get { return _additionalShift; }
            set { _additionalShift = value; }
        }

        /// <summary>
        /// Фаза в границах цикла в грудусах с учётом смещения
        /// </summary>
        public double Phase
        {
            // The getter returns ComplexPulseTools.ShiftPhase applied to the base phase and
            // AdditionalShift; the setter and SetPhase replace only the base phase.
            get { return ComplexPulseTools.ShiftPhase(this, _phase, _additionalShift); }
            set { _phase = value; }
        }

        public double ActualTimeOfArrival
        {
            get { return _actualTimeOfArrival; }
        }

        public double ActualAmplitude
        {
            get
            {
                return _actualAmplitude;
            }

            set
            {
                _actualAmplitude = value;
            }
        }

        public IPdChannel<IComplexPulse> Owner { get; set; }

        public FilterState FilterState
        {
            get
            {
                // Worked out on first read and cached while the field equals Undefined. PDChannel
                // 0 gives Void, and PDChannel equal to Owner.Number + 1 gives Pass (Owner.Number 2
                // with PDChannel 3). Anything else gives Block. The setter overrides the cache,
                // and assigning Undefined makes the next read recompute. Owner must be set by
                // then.
                if (_filterState == FilterState.Undefined)
                {
                    if (PDChannel == 0)
                    {
                        _filterState = FilterState.Void;
                    }
                    else if (PDChannel == (Owner.Number + 1))
                    {
                        _filterState = FilterState.Pass;
                    }
                    else
                    {
                        _filterState = FilterState.Block;
                    }
                }
                return _filterState;
            }

            set
            {
                _filterState = value;
            }
        }

        public void SetPhase(double value)
        {
            _phase = value;
        }
    }

    /// <summary>
    /// Per-channel counts of positive and negative pulses for six channels, plus a total; on a
    /// default-constructed value the arrays are null.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct stPulsesNumber
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        private ushort[] _posPulesOnChannel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        private ushort[] _negPulesOnChannel;
        private ushort _totalPulsesCount;

        public ushort[] PosPulesOnChannel
        {
            get
            {
                return _posPulesOnChannel;
            }

            set
            {
                _posPulesOnChannel = value;
            }
        }

        public ushort[] NegPulesOnChannel
        {
            get
            {
                return _negPulesOnChannel;
            }

            set
            {
                _negPulesOnChannel = value;
            }
        }

        public ushort[] AllPulsesOnChannel
        {
            get
            {
                // Adds the positive and negative counts per channel into a new six-item array;
                // each sum is cast back to ushort.
                ushort[] temp = new ushort[6];
                for (int i = 0; i < _negPulesOnChannel.Count(); i++)
                {
                    temp[i] = (ushort)(_posPulesOnChannel[i] + _negPulesOnChannel[i]);
                }
                return temp;
            }
        }

        /// <summary>
        /// GetPdChannelCollection reads this many groups of six pulse records.
        /// </summary>
        public ushort TotalPulsesCount
        {
            get
            {
                return _totalPulsesCount;
            }

            set
            {
                _totalPulsesCount = value;
            }
        }
    }
}
