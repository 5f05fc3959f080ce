using System.Runtime.InteropServices;
using JalvaRel.Lora;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// ViBlock setup as stored in the unit. vpo[slot] holds channel+1 for the axis of that slot
    /// (0 vertical, 1 cross, 2 axial); coeff is each channel's calibration factor.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stSetupViblock
    {
        public uint sn;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] name;
        public ushort version;
        public enMeasureType measure_type;
        public enEquipment equipment;
        public enBearing bearing;
        public float freq1;
        public float freq2;
        public byte rolling_count;
        public byte fan_count;
        public ushort measure_interval_min;
        public float velocity_warning;
        public float velocity_alarm;
        public float velocity_start_level;
        public byte bt_enabled;
        public byte lora_enabled;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] lora_eui;
        public eRAK811_DataRate lora_datarate;
        public byte lora_power;
        public eRAK811_ADRStatus lora_adr;
        public ushort lora_send_min;
        public byte send_harmonics;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] vpo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] coeff;
    }
}
