using System.Runtime.InteropServices;
using JalvaRel.Lora;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// DB2 leak-current sensor setup, read and written whole over GATT.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TDB2Setup
    {
        public TDB2CommonParams CommonParams;
        public TDB2MeasParams MeasParams;
        public TDB2Calibrations Calibrations;
        public TDB2LoraParams LoraParams;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TDB2CommonParams
    {
        public ushort DeviceNumber;
        public byte BluetoothDisable;
        public byte LoraDisable;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TDB2MeasParams
    {
        public byte MeasurePeriod_s;
        public byte LoraSendPeriod_min;
        public DB2Phase Phase;
        public float NominalCurrent_mA;
        public float MinCurrent_mA;
        public float WarningThreshold;
        public float AlarmThreshold;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] EquipDesc;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TDB2Calibrations
    {
        public float I_K;
        public float I_B;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TDB2LoraParams
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] DevEUI;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] AppEUI;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] AppKEY;
        public eRAK811_DataRate TxDefDR;
        public byte TxPl;
        public eRAK811_PackType PackType;
        public eRAK811_ADRStatus ADR;
    }
}
