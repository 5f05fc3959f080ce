/*
 * Declares plain data structs whose fields map one-to-one onto fixed-size binary records: filter
 * setup, additional sensor readings, per-side transformer parameters, device version words and Zk
 * parameters. Four of the five use sequential layout with 4-byte packing, and each array is laid
 * out inline with a fixed element count, so each struct has a constant unmanaged size. The types
 * hold no logic and do not reference each other.
 */
using System;

namespace JalvaRel.Data.TDMS
{
    /// <summary>
    /// Unmanaged size is 44 bytes: six UInt16 settings at offset 0, six UInt32 params at 12
    /// (already 4-aligned, so no padding), then two floats at 36.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    public struct stPDFilterSetup
    {
        /// <summary>
        /// A ByValArray field is stored inline; a managed array shorter than SizeConst cannot be
        /// marshaled to unmanaged memory.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6)]
        public UInt16[] FilterSettings;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6)]
        public UInt32[] FilterParam;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 2)]
        public float[] FilterParamAdd;
    }

    /// <summary>
    /// Every member is 4 bytes wide, so no padding is inserted: TransTemp 16 bytes, eight scalar
    /// floats 32, IsTEV 12, Ampl 80 and 45 reserved ints 180, giving 320 bytes.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    public struct stTDMSAddParams
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
        public float[] TransTemp;
        public float AirTemp;
        public float AirHum;
        public float LoadCurrent;
        public float LoadPercent;
        public float Vibration_10_1000;
        public float Vibration_1000_2000;
        public float OilLevel;
        public float OilHumidity;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] IsTEV;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 20)]
        public float[] Ampl;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 45)]
        public int[] Reserved;
    }
    
    /// <summary>
    /// Mixed byte, 16-bit and float fields make padding matter here. Reordering or retyping any
    /// field shifts every later offset.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    public struct stTransformerSideParameters
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] SourceAmplitude;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] PhaseAmplitude;
        public UInt16 Gamma;
        public UInt16 GammaPhase;
        public byte KT;
        public byte AlarmStatus;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] RemainingLife;
        /// <summary>
        /// DefectCode sits at 24 and is followed by one pad byte, so ChPhaseShift starts at 26.
        /// </summary>
        public byte DefectCode;
        public Int16 ChPhaseShift;
        public byte Trend;
        public byte KTPhase;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] SignalPhase;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] SourcePhase;
        /// <summary>
        /// The arrays before it end at 42, so two pad bytes move Frequency to 44.
        /// </summary>
        public float Frequency;
        /// <summary>
        /// Temperature at 48 leaves one pad byte, so C starts at 50.
        /// </summary>
        public byte Temperature;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] C;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public Int16[] tg;
        public UInt16 ExternalSyncShift;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] VoltageAmplitude;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] VoltagePhase;
        public UInt16 VoltageGamma;
        public UInt16 VoltageGammaPhase;
        /// <summary>
        /// Reserved fills offsets 80 to 127, making the struct 128 bytes in total.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] Reserved;
    }

    /// <summary>
    /// Without a StructLayout attribute a C# struct still gets sequential layout with default
    /// packing; eight UInt16 fields need no padding, so the size is 16 bytes.
    /// </summary>
    public struct stVersionDevice
    {
        public UInt16 Measurement;
        public UInt16 CPU_D_Processor;
        public UInt16 CPU_D_Altera1;
        public UInt16 CPU_D_Altera2;
        public UInt16 PCB1__Processor;
        public UInt16 PCB1__Altera;
        public UInt16 PCB2__Processor;
        public UInt16 PCB2__Altera;
    }

    /// <summary>
    /// Size is 144 bytes: three 3-float arrays (36), two floats (8), ZkAmpl, ZkPhase and ZkPercent
    /// at 12 bytes each, five floats (20) and 44 reserved bytes. All members are 4-byte aligned, so
    /// no padding is inserted. ZkPercent is UInt32 rather than float, so its bytes are read as
    /// integers.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    public struct stZkParameters
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] CurrentAmpl;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] CurrentPhase;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] CurrentToBushingPhase;
        public float NeutralCurrent;
        public float NeutralToCurrentAPhase;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] ZkAmpl;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] ZkPhase;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt32[] ZkPercent;
        public float CurrentUnn;
        public float CurrentUnnPhase;
        public float Rated_Current;
        public float ActiveLoad;
        public float CurrentChannelShift;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 44)]
        public byte[] Reserved;
    }
}
