using System.Runtime.InteropServices;

namespace PDUnit.Communication
{
    /// <summary>
    /// Заголовок канала посылки данных для вывода в реальном времени
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct OnlineChannelDataHeader
    {
        /// <summary>
        /// Номер канала
        /// </summary>
        public ushort Number;
        /// <summary>
        /// Минимальное значение
        /// </summary>
        public float Min;
        /// <summary>
        /// Максимальное значение
        /// </summary>
        public float Max;
        /// <summary>
        /// Тип содержимого
        /// </summary>
        public ushort DataType;
        /// <summary>
        /// Количество измерений в секунду.
        /// </summary>
        public ushort PulsesPerSecond;
        /// <summary>
        /// Зарезервированные байты
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Reserve;
    }
}
