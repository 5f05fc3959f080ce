/*
 * Defines managed mirrors of a device setup record for byte-level interop. Each class or struct is
 * laid out sequentially with 4-byte packing, and each fixed-size array carries a ByValArray size,
 * so field order and array lengths fix the marshaled byte image. stSetup nests the device,
 * identity, location and measurement blocks, which are embedded inline when marshaled, followed by
 * a calibration block, a reserve area and a CRC field. Most properties pass fields straight
 * through. A few convert values: frequencies are scaled by one million, integers are mapped to
 * booleans or enums, and one value is spread to all four trigger entries. Apart from the name and
 * password setters, nothing here allocates arrays, so properties that use an index need the arrays
 * filled first.
 */
namespace JalvaRel.Data.SLoc
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Sequential layout with Pack=4 keeps fields in declared order, each aligned to at most four
    /// bytes. Inserting, removing or retyping a field shifts every later field in the marshaled
    /// image.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4), Serializable]
    public class stDeviceSetupInfo
    {
        private uint DeviceID;
        private byte ScheduleType;
        /// <summary>
        /// dTime is a nested layout type embedded inline at this point, so its size decides where
        /// every following field lands.
        /// </summary>
        private stMeasurementsInfo dTime;
        private byte _deviceNumber;
        private byte BaudRate;
        
        private byte ModBusProtocol;
        private byte ClientServer;
        private byte PortParity;
        private byte Stopped;
        private ushort AlarmEnable;
        /// <summary>
        /// A ByValArray field must hold at least SizeConst elements when marshaled to unmanaged
        /// memory; a shorter managed array makes the marshaler throw.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
        private byte[] NameEnterprise;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        private byte[] NameObject;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        private byte[] NameSheme;
        /// <summary>
        /// Each of the four address parts is a ushort, so together they take eight bytes. IP1 to
        /// IP4 pass them through unchanged, with no range check.
        /// </summary>
        private ushort _iP1;
        private ushort _iP2;
        private ushort _iP3;
        private ushort _iP4;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        private byte[] Mac_Addres;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        private byte[] _gateWay;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        private byte[] _netMask;

        private byte EthernetProtocol;
        /// <summary>
        /// No member reads or writes reserved, but its 32 bytes still count toward the marshaled
        /// size and the offsets after it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        private byte[] reserved;


        public byte DeviceNumber
        {
            get
            {
                return _deviceNumber;
            }
            set
            {
                _deviceNumber = value;
            }
        }

        public ushort IP4 {

            get
            {
                return this._iP4;
            }
            set
            {
                this._iP4 = value;
            }
        }

        public ushort IP3
        {

            get
            {
                return this._iP3;
            }
            set
            {
                this._iP3 = value;
            }
        }

        public ushort IP2
        {

            get
            {
                return this._iP2;
            }
            set
            {
                this._iP2 = value;
            }
        }

        public ushort IP1
        {

            get
            {
                return this._iP1;
            }
            set
            {
                this._iP1 = value;
            }
        }

        /// <summary>
        /// M0 to M5 index straight into Mac_Addres, which this class never allocates. They need a
        /// non-null array of at least six bytes, otherwise reading or writing throws.
        /// </summary>
        public byte M0
        {
            get
            {
                return this.Mac_Addres[0];
            }
            set
            {
                this.Mac_Addres[0] = value;
            }
        }

        public byte M1
        {
            get
            {
                return this.Mac_Addres[1];
            }
            set
            {
                this.Mac_Addres[1] = value;
            }
        }

        public byte M2
        {
            get
            {
                return this.Mac_Addres[2];
            }
            set
            {
                this.Mac_Addres[2] = value;
            }
        }

        public byte M3
        {
            get
            {
                return this.Mac_Addres[3];
            }
            set
            {
                this.Mac_Addres[3] = value;
            }
        }

        public byte M4
        {
            get
            {
                return this.Mac_Addres[4];
            }
            set
            {
                this.Mac_Addres[4] = value;
            }
        }

        public byte M5
        {
            get
            {
                return this.Mac_Addres[5];
            }
            set
            {
                this.Mac_Addres[5] = value;
            }
        }


        /// <summary>
        /// GateWay returns the array itself, not a copy, so writes through it show up in G0 to G3.
        /// Assigning a new array redirects them. It must stay four bytes long for marshaling.
        /// </summary>
        public byte[] GateWay
        {
            get
            {
                return _gateWay;
            }
            set
            {
                _gateWay = value;
            }
        }

        public byte G0
        {
            get
            {
                return _gateWay[0];
            }
            set
            {
                this._gateWay[0] = value;
            }
        }

        public byte G1
        {
            get
            {
                return _gateWay[1];
            }
            set
            {
                this._gateWay[1] = value;
            }
        }

        public byte G2
        {
            get
            {
                return _gateWay[2];
            }
            set
            {
                this._gateWay[2] = value;
            }
        }

        public byte G3
        {
            get
            {
                return _gateWay[3];
            }
            set
            {
                this._gateWay[3] = value;
            }
        }

        /// <summary>
        /// NetMask and N0 to N3 share one array in the same way as GateWay and G0 to G3.
        /// </summary>
        public byte[] NetMask
        {
            get
            {
                return _netMask;
            }
            set
            {
                _netMask = value;
            }
        }

        public byte N0
        {
            get
            {
                return _netMask[0];
            }
            set
            {
                this._netMask[0] = value;
            }
        }

        public byte N1
        {
            get
            {
                return _netMask[1];
            }
            set
            {
                this._netMask[1] = value;
            }
        }

        public byte N2
        {
            get
            {
                return _netMask[2];
            }
            set
            {
                this._netMask[2] = value;
            }
        }

        public byte N3
        {
            get
            {
                return _netMask[3];
            }
            set
            {
                this._netMask[3] = value;
            }
        }

    }

    /// <summary>
    /// The name and password take fixed 30-byte (0x1E) slots, matching the buffers that the setters
    /// below allocate.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4), Serializable]
    public class stDeviceIDSetup
    {
        private uint DeviceNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=30)]
        private byte[] WifiName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=30)]
        private byte[] WifiPassword;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
        private byte[] ServerIP;
        private int WifiType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x38)]
        private byte[] reserved;

        /// <summary>
        /// The getter decodes all 30 bytes as ASCII, so a short name comes back followed by NUL
        /// characters. On a freshly created object WifiName is null and the getter throws until a
        /// name is set.
        /// </summary>
        public string Name {
            get { return ASCIIEncoding.ASCII.GetString(WifiName); }
            set {
                // The ASCII encoder turns any non-ASCII character into '?'. A null value throws.
                var enc = ASCIIEncoding.ASCII.GetBytes(value);
                // The new zero-filled 30-byte buffer pads shorter names. For example, "Lab" fills
                // bytes 0 to 2 and leaves 27 zero bytes. A name longer than 30 characters makes
                // CopyTo throw, because the target is too small.
                var dt = new byte[0x1E];
                enc.CopyTo(dt, 0);
                WifiName = dt;
            }
        }

        public string Password
        {
            get { return ASCIIEncoding.ASCII.GetString(WifiPassword); }
            set
            {
                // Password uses the same encoding, 30-byte padding and overflow behaviour as Name.
                var enc = ASCIIEncoding.ASCII.GetBytes(value);
                var dt = new byte[0x1E];
                enc.CopyTo(dt, 0);
                WifiPassword = dt;
            }
        }
    }
    
    /// <summary>
    /// Three 4-byte floats need no padding, so one coordinate takes 12 bytes in the marshaled
    /// image.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4), Serializable]
    public class stCoord
    {
        private float _x;
        private float _y;
        private float _z;
        
        public float X
        {
            get
            {
                return this._x;
            }
            set
            {
                this._x = value;
            }
        }

        public float Y
        {
            get
            {
                return this._y;
            }
            set
            {
                this._y = value;
            }
        }

        public float Z
        {
            get
            {
                return this._z;
            }
            set
            {
                this._z = value;
            }
        }
    }

    /// <summary>
    /// Four coordinates are embedded inline one after another, 48 bytes in all, followed by the two
    /// floats. The properties hand out the nested objects by reference, so editing a returned
    /// stCoord edits this record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4), Serializable]
    public class stLocationSetup
    {
        private stCoord _sensorCoord_0;
        private stCoord _sensorCoord_1;
        private stCoord _sensorCoord_2;
        private stCoord _sensorCoord_3;
        private float _diam;
        private float _height;

        public stCoord SensorCoord_0
        {
            get
            {
                return this._sensorCoord_0;
            }
            set
            {
                this._sensorCoord_0 = value;
            }
        }

        public stCoord SensorCoord_1
        {
            get
            {
                return this._sensorCoord_1;
            }
            set
            {
                this._sensorCoord_1 = value;
            }
        }

        public stCoord SensorCoord_2
        {
            get
            {
                return this._sensorCoord_2;
            }
            set
            {
                this._sensorCoord_2 = value;
            }
        }

        public stCoord SensorCoord_3
        {
            get
            {
                return this._sensorCoord_3;
            }
            set
            {
                this._sensorCoord_3 = value;
            }
        }

        public float Diam
        {
            get
            {
                return this._diam;
            }
            set
            {
                this._diam = value;
            }
        }

        public float Height
        {
            get
            {
                return this._height;
            }
            set
            {
                this._height = value;
            }
        }
    }

    /// <summary>
    /// Because this is a struct, an entry is copied whenever it is read into a local or returned by
    /// value. A change sticks only when it is made on the array element itself, as the loops in
    /// stMeasurementParamsSetup do.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4), Serializable]
    public struct stTriggerSetup
    {
        public int autoTriggerEn; // activation of an automatic trigger
        private float manualTrig_V; // activation value in the manual trigger mode

        private int minNumber; // on the number of initial counts
        private int maxNumber; // on the number of end counts

        /// <summary>
        /// Only the stored value 1 reads as true; any other number, 2 included, reads as false. The
        /// setter always writes exactly 1 or 0.
        /// </summary>
        public bool IsAuto
        {
            get
            {
                return this.autoTriggerEn == 1;
            }
            set
            {
                if (value)
                {
                    this.autoTriggerEn = 1;
                    return;
                }
                this.autoTriggerEn = 0;
            }
        }

        public float ManualTrig_V
        {
            get
            {
                return this.manualTrig_V;
            }
            set
            {
                this.manualTrig_V = value;
            }
        }

        public int MinNumber
        {
            get
            {
                return this.minNumber;
            }
            set
            {
                this.minNumber = value;
            }
        }

        public int MaxNumber
        {
            get
            {
                return this.maxNumber;
            }
            set
            {
                this.maxNumber = value;
            }
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack=4), Serializable]
    public class stMeasurementParamsSetup
    {
        private uint _measType;
        private float _measTime;
        private float _startFreq;
        private float _stopFreq;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
        public stTriggerSetup[] triggerSetup;

        private int comparatorsShifr;
        private float phaseShift;

        private TFreqStepType _freqStep;
        private float _magVar;
        private float _freq;
        private int _compasType;
        public int _loadCalibrations;
        private SyncType _syncType;
        private int _deviceOrientation;
        private HoldOff _holdOffTime;
        private PulseLen _pulseLen;
        private AntennaPower _antennaPower;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x35)]
        private int[] reserv;

        public uint MeasType
        {
            get
            {
                return this._measType;
            }
            set
            {
                this._measType = value;
            }
        }

        public float MeasTime
        {
            get
            {
                return this._measTime;
            }
            set
            {
                this._measTime = value;
            }
        }

        /// <summary>
        /// The field holds the value times one million: setting 2.5 stores 2500000, and reading
        /// divides back to 2.5. Float rounding can make the round trip differ in the last digits
        /// for values that are not exactly representable.
        /// </summary>
        public float StartFreq
        {
            get
            {
                return (this._startFreq / 1000000f);
            }
            set
            {
                this._startFreq = value * 1000000f;
            }
        }

        /// <summary>
        /// StopFreq uses the same million-fold scaling as StartFreq.
        /// </summary>
        public float StopFreq
        {
            get
            {
                return (this._stopFreq / 1000000f);
            }
            set
            {
                this._stopFreq = value * 1000000f;
            }
        }

        public stTriggerSetup[] TriggerSetup
        {
            get {
                return this.triggerSetup;
            }

            set {
                this.triggerSetup = value;
            }
        }

        /// <summary>
        /// Reads true only when every entry is automatic, and also true for an empty array. A mix
        /// of automatic and manual entries reads false. A null array throws.
        /// </summary>
        public bool AotoTrigger
        {
            get
            {
                return this.triggerSetup.All(i => i.IsAuto);
            }

            set
            {
                // Indexing the array element writes it in place. Copying the struct into a local
                // first would leave the stored entry unchanged.
                for (int i = 0; i < this.TriggerSetup.Length; i++)
                    this.TriggerSetup[i].IsAuto = value;
            }
        }

        /// <summary>
        /// Reading returns the largest manual level across the entries, so entries that differ are
        /// hidden: levels 1.5, 2, 0.5 and 2 read as 2. An empty array makes Max throw. Setting
        /// writes one value into every entry.
        /// </summary>
        public float TManual
        {
            get {
                return this.triggerSetup.Max(i => i.ManualTrig_V);
            }

            set
            {
                for (int i = 0; i < this.TriggerSetup.Length; i++)
                    this.TriggerSetup[i].ManualTrig_V = value;
            }
        }

        /// <summary>
        /// TAutoMin and TAutoMax follow the same pattern as TManual: the getter reports the maximum
        /// over all entries, and the setter overwrites every entry.
        /// </summary>
        public int TAutoMin {
            get
            {
                return this.triggerSetup.Max(i => i.MinNumber);
            }

            set
            {
                for (int i = 0; i < this.TriggerSetup.Length; i++)
                    this.TriggerSetup[i].MinNumber = value;
            }
        }

        public int TAutoMax
        {
            get
            {
                return this.triggerSetup.Max(i => i.MaxNumber);
            }

            set
            {
                for (int i = 0; i < this.TriggerSetup.Length; i++)
                    this.TriggerSetup[i].MaxNumber = value;
            }
        }

        public int ComparatorsShifr
        {
            get
            {
                return this.comparatorsShifr;
            }
            set
            {
                this.comparatorsShifr = value;
            }
        }

        public float PhaseShift
        {
            get
            {
                return this.phaseShift;
            }
            set
            {
                this.phaseShift = value;
            }
        }

        public TFreqStepType FreqStep
        {
            get
            {
                return this._freqStep;
            }
            set
            {
                this._freqStep = value;
            }
        }

        public float MagVar
        {
            get
            {
                return this._magVar;
            }
            set
            {
                this._magVar = value;
            }
        }

        public float Freq
        {
            get
            {
                return this._freq;
            }
            set
            {
                this._freq = value;
            }
        }

        /// <summary>
        /// The stored int is cast to the enum without a check, so an unknown number reads back as
        /// an unnamed enum value instead of failing.
        /// </summary>
        public BNO_055_OPERATION_MODE CompasType
        {
            get
            {
                return (BNO_055_OPERATION_MODE)this._compasType;
            }
            set
            {
                this._compasType = (int)value;
            }
        }

        /// <summary>
        /// The backing field is a public int, so code can also write it directly. Only 1 reads as
        /// true.
        /// </summary>
        public bool LoadCalibrations
        {
            get
            {
                return this._loadCalibrations == 1;
            }
            set
            {
                this._loadCalibrations = value ? 1 : 0;
            }
        }

        public SyncType SyncType
        {
            get
            {
                return this._syncType;
            }
            set
            {
                this._syncType = value;
            }
        }

        public HoldOff HoldOffTime
        {
            get
            {
                return this._holdOffTime;
            }
            set
            {
                this._holdOffTime = value;
            }
        }

        public PulseLen PulseLen
        {
            get
            {
                return this._pulseLen;
            }
            set
            {
                this._pulseLen = value;
            }
        }
        public AntennaPower AntennaPower
        {
            get
            {
                return this._antennaPower;
            }
            set
            {
                this._antennaPower = value;
            }
        }
    }

    /// <summary>
    /// The four sub-blocks are embedded inline in this order, then CalibrationSetup, 64 reserve
    /// ints and CRC. No member here reads or computes CRC.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack=4)]
    public class stSetup
    {
        private stDeviceSetupInfo _setupInfo;
        private stDeviceIDSetup _deviceIDSetup;
        private stLocationSetup _locationSetup;
        private stMeasurementParamsSetup _measurementParamsSetup;

        public stCalibrationSetup CalibrationSetup;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x40)]
        private int[] reserv;
        private ushort CRC;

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

        public stDeviceIDSetup DeviceIDSetup
        {
            get
            {
                return this._deviceIDSetup;
            }
            set
            {
                this._deviceIDSetup = value;
            }
        }

        public stLocationSetup LocationSetup
        {
            get
            {
                return this._locationSetup;
            }
            set
            {
                this._locationSetup = value;
            }
        }

        public stMeasurementParamsSetup MeasurementParamsSetup
        {
            get
            {
                return this._measurementParamsSetup;
            }
            set
            {
                this._measurementParamsSetup = value;
            }
        }
    }
}
