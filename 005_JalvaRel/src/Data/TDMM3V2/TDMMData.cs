/*
 * Mirrors a TDMM3V2 setup record as sequential, 4-byte-packed types so it can be marshaled to and
 * from a fixed byte image. stSetup embeds the setup, measurement and calibration blocks under
 * local alias names. HV and LV copies of the bushing, resistor and additional-parameter blocks
 * follow, then counters, reserves, flag bytes and a CRC field. Most properties pass fields
 * through. Two thresholds are stored in scaled units, several flag bytes are exposed as booleans,
 * and Range1 and Range2 index into Diap. Array2DWrapper and Array2DValue give read-write access
 * with two indexes to a flat array without copying it.
 */
namespace JalvaRel.Data.TDMM3V2
{
    using System;
    using System.Runtime.InteropServices;
    using stDeviceSetupInfo = JalvaRel.Setup.Standard.InfoTdmm3v2Struct;
    using stMeasurementSetupInfo = JalvaRel.Setup.Standard.MeasurementTdmm3v2Struct;
    using stCalibrationSetupInfo = JalvaRel.Setup.Standard.CalibrationTdmm3v2Struct;

    /// <summary>
    /// stSetup embeds this block twice, HV then LV, so any size change here shifts both copies and
    /// everything after them.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack=4)]
    public class stSideBushingInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        private float[] _c_inp;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        private float[] _tg;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=96)]
        private char[] _bushingName;
        private float _voltageNom;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        private float[] _temperForTg;
        private float _tg_Warning_Level;
        private float _tg_Alarm_Level;
        private float _c_Warning_Level;
        private float _c_Alarm_Level;
        private float _unb_Warning_Level;
        private float _Unb_Alarm_Level;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        private int[] BushingType;
        private int TSource;
        private float _KT_Warning_Level;
        private float _Trend_Warning_Level;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=26)]
        private int[] reserv;
        public float[] C_inp
        {
            get
            {
                return this._c_inp;
            }
            set
            {
                this._c_inp = value;
            }
        }

        public float C_Warning_Level
        {
            get
            {
                return this._c_Warning_Level;
            }
            set
            {
                this._c_Warning_Level = value;
            }
        }

        public float C_Alarm_Level
        {
            get
            {
                return this._c_Alarm_Level;
            }
            set
            {
                this._c_Alarm_Level = value;
            }
        }

        /// <summary>
        /// The field holds the value divided by 0.002. The getter multiplies back and rounds to
        /// five decimals to drop float noise: setting 0.01 stores about 5, and reading gives 0.01.
        /// </summary>
        public float KT_Warning_Level
        {
            get
            {
                return (float) Math.Round(this._KT_Warning_Level * 0.002f, 5);
            }
            set
            {
                this._KT_Warning_Level = value / 0.002f;
            }
        }

        public float[] Tg
        {
            get
            {
                return this._tg;
            }
            set
            {
                this._tg = value;
            }
        }

        public float Tg_Warning_Level
        {
            get
            {
                return this._tg_Warning_Level;
            }
            set
            {
                this._tg_Warning_Level = value;
            }
        }

        public float Tg_Alarm_Level
        {
            get
            {
                return this._tg_Alarm_Level;
            }
            set
            {
                this._tg_Alarm_Level = value;
            }
        }

        public float[] TemperForTg
        {
            get
            {
                return this._temperForTg;
            }
            set
            {
                this._temperForTg = value;
            }
        }

        /// <summary>
        /// The field holds the value divided by 0.2, and reading rounds to two decimals. Setting 3
        /// stores about 15, and 15 × 0.2 reads as 3. Detail finer than two decimals is lost on
        /// read.
        /// </summary>
        public float Trend_Warning_Level
        {
            get
            {
                return (float) Math.Round(this._Trend_Warning_Level * 0.2f, 2);
            }
            set
            {
                this._Trend_Warning_Level = value / 0.2f;
            }
        }

        public float Unb_Warning_Level
        {
            get
            {
                return this._unb_Warning_Level;
            }
            set
            {
                this._unb_Warning_Level = value;
            }
        }

        public float Unb_Alarm_Level
        {
            get
            {
                return this._Unb_Alarm_Level;
            }
            set
            {
                this._Unb_Alarm_Level = value;
            }
        }

        public float VoltageNom
        {
            get
            {
                return this._voltageNom;
            }
            set
            {
                this._voltageNom = value;
            }
        }
    }

    /// <summary>
    /// R_U comes first in the marshaled image even though the R_I property is declared first. Only
    /// field order affects layout.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack=4)]
    public class stResistorsInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        private float[] _r_U;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        private float[] _r_I;

        public float[] R_I
        {
            get
            {
                return this._r_I;
            }
            set
            {
                this._r_I = value;
            }
        }

        public float[] R_U
        {
            get
            {
                return this._r_U;
            }
            set
            {
                this._r_U = value;
            }
        }
    }

    /// <summary>
    /// The array properties hand out the arrays by reference, so writing into a returned array
    /// changes this record directly.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack=4)]
    public class stAdditParams
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        private float[] _angleShift;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        private float[] _sensorCap;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        private float[] _c3Cap;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        private uint[] _voltDivInputCoef;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        private uint[] _voltDivOutputCoef;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x20)]
        private int[] reserv;
        public float[] AngleShift
        {
            get
            {
                return this._angleShift;
            }
            set
            {
                this._angleShift = value;
            }
        }

        public float[] C3Cap
        {
            get
            {
                return this._c3Cap;
            }
            set
            {
                this._c3Cap = value;
            }
        }

        public float[] SensorCap
        {
            get
            {
                return this._sensorCap;
            }
            set
            {
                this._sensorCap = value;
            }
        }

        public uint[] VoltDivInputCoef
        {
            get
            {
                return this._voltDivInputCoef;
            }
            set
            {
                this._voltDivInputCoef = value;
            }
        }

        public uint[] VoltDivOutputCoef
        {
            get
            {
                return this._voltDivOutputCoef;
            }
            set
            {
                this._voltDivOutputCoef = value;
            }
        }
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack=4)]
    public class stSetup
    {
        /// <summary>
        /// DeviceType is the first field of the image and drives IsV2 and IsV3. A value that
        /// matches neither leaves both false.
        /// </summary>
        public TDMM3V2DeviceType DeviceType;
        private stDeviceSetupInfo _setupInfo;
        private stMeasurementSetupInfo _measurementInfo;
        private stCalibrationSetupInfo _calibrationInfo;
        private stSideBushingInfo _hV_SideBushingInfo;
        private stSideBushingInfo _lV_SideBushingInfo;
        private stResistorsInfo _hV_ResistorsInfo;
        private stResistorsInfo _lV_ResistorsInfo;
        private stAdditParams _hV_AdditParams;
        private stAdditParams _lV_AdditParams;
        private ushort _daysToCalculateTCoefficient;
        private ushort _daysToCalculateTrend;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        private uint[] _loadCurrentKoef2;
        private ushort _hoursForPostBalance;
        private ushort reserveU;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=59)]
        private float[] _reservedInt;
        private byte _pTScheme;
        private byte _tgAverThresholdEn;
        private byte _cAverThresholdEn;
        private byte _hoursToAverage;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
        private byte[] balanceUpdateFlag;
        private byte _angleCompensation_HV_LV;
        private byte IntegratorOn;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
        public byte[] Diap;
        private byte reversePhase;
        public byte AdcType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=48)]
        private byte[] _reservedByte;

        private ushort tmp;
        public ushort CRC;

        public stSetup()
        {
        }

        public stDeviceSetupInfo SetupInfo
        {
            get
            {
                return this._setupInfo;
            }
            set
            {
                this._setupInfo = value;
            }
        }

        public stMeasurementSetupInfo MeasurementInfo
        {
            get
            {
                return this._measurementInfo;
            }
            set
            {
                this._measurementInfo = value;
            }
        }

        public stCalibrationSetupInfo CalibrationInfo
        {
            get
            {
                return this._calibrationInfo;
            }
            set
            {
                this._calibrationInfo = value;
            }
        }

        public ushort DaysToCalculateTCoefficient
        {
            get
            {
                return this._daysToCalculateTCoefficient;
            }
            set
            {
                this._daysToCalculateTCoefficient = value;
            }
        }

        public ushort DaysToCalculateTrend
        {
            get
            {
                return this._daysToCalculateTrend;
            }
            set
            {
                this._daysToCalculateTrend = value;
            }
        }

        public stAdditParams HV_AdditParams
        {
            get
            {
                return this._hV_AdditParams;
            }
            set
            {
                this._hV_AdditParams = value;
            }
        }

        public stResistorsInfo HV_ResistorsInfo
        {
            get
            {
                return this._hV_ResistorsInfo;
            }
            set
            {
                this._hV_ResistorsInfo = value;
            }
        }

        public stSideBushingInfo HV_SideBushingInfo
        {
            get
            {
                return this._hV_SideBushingInfo;
            }
            set
            {
                this._hV_SideBushingInfo = value;
            }
        }

        public ushort HoursForPostBalance
        {
            get
            {
                return this._hoursForPostBalance;
            }
            set
            {
                this._hoursForPostBalance = value;
            }
        }

        public uint[] LoadCurrentKoef2
        {
            get
            {
                return this._loadCurrentKoef2;
            }
            set
            {
                this._loadCurrentKoef2 = value;
            }
        }

        public stAdditParams LV_AdditParams
        {
            get
            {
                return this._lV_AdditParams;
            }
            set
            {
                this._lV_AdditParams = value;
            }
        }

        public stResistorsInfo LV_ResistorsInfo
        {
            get
            {
                return this._lV_ResistorsInfo;
            }
            set
            {
                this._lV_ResistorsInfo = value;
            }
        }

        public stSideBushingInfo LV_SideBushingInfo
        {
            get
            {
                return this._lV_SideBushingInfo;
            }
            set
            {
                this._lV_SideBushingInfo = value;
            }
        }

        public byte PTScheme
        {
            get
            {
                return this._pTScheme;
            }
            set
            {
                this._pTScheme = value;
            }
        }

        public byte HoursToAverage
        {
            get
            {
                return this._hoursToAverage;
            }
            set
            {
                this._hoursToAverage = value;
            }
        }

        /// <summary>
        /// Any nonzero byte reads as true, while the setter normalizes to 1 or 0. CAverThresholdEn,
        /// AngleCompensation_HV_LV and ReversePhase work the same way.
        /// </summary>
        public bool TgAverThresholdEn
        {
            get
            {
                return _tgAverThresholdEn > 0;
            }

            set
            {
                _tgAverThresholdEn = value ? (byte)1 : (byte)0;
            }
        }

        public bool CAverThresholdEn {

            get
            {
                return _cAverThresholdEn > 0;
            }

            set
            {
                _cAverThresholdEn = value ? (byte)1 : (byte)0;
            }

        }

        public bool AngleCompensation_HV_LV
        {
            get
            {
                return _angleCompensation_HV_LV > 0;
            }

            set
            {
                _angleCompensation_HV_LV = value ? (byte)1 : (byte)0;
            }
        }

        /// <summary>
        /// Range1 maps to Diap element 0 and Range2 to element 2. Elements 1 and 3 are reachable
        /// only through Diap itself.
        /// </summary>
        public byte Range1
        {
            get
            {
                return this.Diap[0];
            }
            set
            {
                this.Diap[0] = value;
            }
        }

        public byte Range2
        {
            get
            {
                return this.Diap[2];
            }
            set
            {
                this.Diap[2] = value;
            }
        }

        public bool IsV2
        {
            get
            {
                return this.DeviceType == TDMM3V2DeviceType.V2;
            }
        }

        public bool IsV3
        {
            get
            {
                return this.DeviceType == TDMM3V2DeviceType.V3;
            }
        }

        public bool ReversePhase
        {
            get
            {
                return (this.reversePhase > 0);
            }
            set
            {
                this.reversePhase = value ? (byte)1 : (byte)0;
            }
        }

        /// <summary>
        /// RangeEnabled is derived, not stored. It is true only while AdcType equals 1, and it has
        /// no setter, so changing it means changing AdcType.
        /// </summary>
        public bool RangeEnabled
        {
            get
            {
                return AdcType == 1;
            }
        }

    }

    /// <summary>
    /// Views a flat array as a grid without copying it. Element (x, y) lives at index h·x + y, so
    /// with h = 4, [2, 3] maps to index 11. Neither index is checked against the sizes, so a y of h
    /// or more spills into the next x row: [0, 4] is the same slot as [1, 0]. Only the underlying
    /// array's bounds are enforced, and only when V is used.
    /// </summary>
    public class Array2DWrapper<T>
    {
        private readonly T[] _array;
        private readonly int _w;
        private readonly int _h;

        public Array2DWrapper(T[] array, int w, int h)
        {
            _array = array;
            _w = w;
            _h = h;
        }

        /// <summary>
        /// Each access builds a new Array2DValue bound to the shared array, so writes through V
        /// land in the caller's array immediately.
        /// </summary>
        public Array2DValue<T> this[int x, int y]
        {
            get { return new Array2DValue<T>(_array, _h * x + y); }
        }
    }

    /// <summary>
    /// Holds an array and an index, and V reads and writes that slot live. A later change to the
    /// array is seen on the next read.
    /// </summary>
    public class Array2DValue<T>
    {
        private readonly T[] _array;
        private int _i;

        public Array2DValue(T[] array, int i)
        {
            _array = array;
            _i = i;
        }

        public T V
        {
            get { return _array[_i]; }
            set { _array[_i] = value; }
        }
    }
}
