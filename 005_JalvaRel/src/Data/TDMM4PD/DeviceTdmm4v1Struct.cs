/*
 * Device settings with no StructLayout attribute, so default sequential layout with natural
 * alignment applies instead of the packed layouts around it. A byte followed by a wider field gets
 * padding: one byte follows RelayMode so TimeOfRelayAlarm starts on an even offset, and three
 * follow ReReadOnAlarm so RatedCurrent starts on a four-byte boundary.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDMM4PD
{
    /// <summary>
    /// Параметры прибора.
    /// </summary>
    public struct DeviceTdmm4v1Struct
    {
        public byte ScheduleType;
        public MeasuringTimeTdmm4v1Struct dTime;

        /// <summary>
        /// Fifty two-byte time entries, 100 bytes in total.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public MeasuringTimeTdmm4v1Struct[] MeasurementsInfo;
        public ushort DisplayFlag; //uint32
        public byte RelayMode;
        public ushort TimeOfRelayAlarm; //uint16
        public byte OutTime;
        public byte DeviceNumber;
        public byte BaudRate;
        public byte ModBusProtocol;
        public byte Stopped;
        public ushort AlarmEnable;//uint32
        public short Termostat; //sint16

        public byte ReReadOnAlarm;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public float[] RatedCurrent; //Float

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public float[] RatedVoltage; //Float

        public byte ReadAnalogFromRegisters; // Аналоговый параметры с регистров ПЛИС
        public byte ObjectType;
        public float Power;
        public ushort SwitchOffDetection; //uint16
        public ushort DetectionMethod; //uint16
        public float DetectionLevel;
        public byte DontMaskSyncErrorWhenObjectIsOff;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 55)]
        public byte[] Reserve;
    }
}
