/*
 * Declares device setting codes as enums with fixed underlying types, together with sequential
 * calibration and parameter structs for marshalling. stCalibrationSetup holds one stOneChCal per
 * sensor, and stParameters combines fixed arrays, an embedded stLocationSetup and a trailing CRC
 * field. Field order and ByValArray lengths fix the byte layout.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.SLoc
{
    /// <summary>
    /// Each step is stored as a 32-bit code from 0 to 4; only the name carries the frequency.
    /// </summary>
    public enum TFreqStepType : UInt32
    {
        F500KHz = 0,
        F1MHz = 1,
        F2MHz = 2,
        F5MHz = 3,
        F10MHz = 4,
    }

    public enum PulseLen : int
    {
        P0 = 0,
        P1 = 1,
    }

    public enum SyncType : int
    {
        Pfr = 0,
        Power = 1,
    }

    public enum HoldOff : int
    {
        OFF = 0,
        P1 = 1,
        P2 = 2,
    }

    /// <summary>
    /// Only IMUPLUS has an explicit value; the rest count on from it, so MODE_COMPASS = 1, MODE_M4G
    /// = 2, NDOF = 3 and NDOF_FMC_OFF = 4.
    /// </summary>
    public enum BNO_055_OPERATION_MODE : int
    {
        IMUPLUS = 0, MODE_COMPASS, MODE_M4G, NDOF, NDOF_FMC_OFF
    };

    /// <summary>
    /// On is 0, so default(AntennaPower) and a zeroed field both mean On.
    /// </summary>
    public enum AntennaPower : int
    {
        On = 0,
        Off = 1,
    }

    internal static class Consts
    {
        public const int SensorsNum = 4;
    }

    /// <summary>
    /// Three doubles give 24 bytes with no padding.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stOneChCal
    {
        public double MinTime;
        public double MaxTime;
        public double Shift;       
    };

    /// <summary>
    /// Both fields are private, so only marshalling or reflection reaches them. The struct is two
    /// bytes, because byte fields need no padding.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stMeasurementsInfo
    {
        byte Hour;
        byte Min;
    };

    /// <summary>
    /// Although there is no StructLayout attribute, C# structs are sequential by default. Cal holds
    /// Consts.SensorsNum = 4 entries of 24 bytes, which is 96 bytes.
    /// </summary>
    public struct stCalibrationSetup
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst =Consts.SensorsNum)]
        public stOneChCal[] Cal;
    };

    /// <summary>
    /// The offsets up to LocationSetup are StartDT 0, StopDT 4, CountData 8, three padding bytes,
    /// Addr 12–59, Packed 60–63 and Points 64–67. Everything after that depends on the size of
    /// stLocationSetup.
    /// </summary>
    public struct stParameters
    {
        public uint StartDT;         //Дата и время первого измерения в искусственном варианте (секунды)
        public uint StopDT;          //Дата и время последнего измерения в искусственном варианте (секунды) 
        public byte CountData;       //Количество записываемых данных в искусственной постановке
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public uint[] Addr;            //Адреса записываемых данных в искусственной постановке
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.SensorsNum)]
        public byte[] Packed;
        public uint Points;        //Плотность выборки, движение = точки * время = длина
        public stLocationSetup LocationSetup;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public float[] Freserv;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] reserved;       //Байты не используемые
        public UInt16 CRC;
    };

};
