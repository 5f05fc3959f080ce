using System;
using System.Runtime.InteropServices;

namespace PDUnit.DeviceControllers
{
    /// <summary>
    /// Pack = 1 keeps the fields back to back with no padding, so the layout matches the
    /// advertising bytes one for one; changing a field's type or order shifts every field after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct stAdvertisingPD700
    {

        public UInt16 Ver;                   // версия протокола
        public UInt16 DeviceNumber;          // серийный номер устройства
        public Byte BatPercent;              // заряд батареи в %
        public Byte Sensor;                  // четные бит - PIR устройства, нечетные - код датчика
        public Byte Errors;                  // видимо нигде не используется
        public UInt16 AlteraVer;             // версия прошивки Altera
        public UInt16 BluetoothVer;          // версия прошивки Bluetooth
        public UInt16 PfrVer;                // версия прошивки Перфорации
        /// <summary>
        /// Nested struct: its own layout is part of this packed block and must stay sequential.
        /// </summary>
        public PDUSoftVersion SoftVersion;   // версия
    }
}
