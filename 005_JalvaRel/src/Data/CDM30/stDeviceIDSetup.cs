using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDM30
{
    /// <summary>
    /// Pack = 4 puts DeviceNumber at offset 0 and the three 20-byte name arrays right after it. The
    /// total is 4 + 60 + 64 = 128 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stDeviceIDSetup
    {
        /// <summary>
        /// Серийный номер устройства 
        /// </summary>
        public uint DeviceNumber;

        /// <summary>
        /// Имя Заказчика
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] CustomerID;

        /// <summary>
        /// Имя Предприятия
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] PlantID;

        /// <summary>
        /// Имя объекта
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] ObjectID;

        /// <summary>
        /// Резерв
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] reserved;
    }
}
