using JalvaRel.BLE.Standard;
using System;
using System.Runtime.InteropServices;

namespace PDUnit.DeviceControllers
{
    /// <summary>
    /// Pack = 1 with sequential layout gives a 19-byte packet: 2+2+1+1+1+2+2+2+1 bytes of fields
    /// plus the 4-byte array. Field order and sizes must match the device exactly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stAdvertising
    {
        public UInt16 Ver;                // Версия
        public UInt16 DeviceNumber;       // Номер устройства
        public byte BatPercent;           // batpercent
        public byte Sensor;               // sits
        public byte Errors;               // Булевы ошибки
        public UInt16 AlteraVer;          // Версия прошивки Алтеры
        public UInt16 BluetoothVer;       // Версия Bluetooth
        public UInt16 PfrVer;             // Версия прошивки PFR
        /// <summary>
        /// One byte, matching the byte-based PDUSoftVersion.
        /// </summary>
        public PDUSoftVersion SoftVersion;  //версия ПО БУМ
        /// <summary>
        /// Marshalling requires exactly 4 bytes here.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] FunctionAndHarware; // Максимальный массив для функции
    }
}
