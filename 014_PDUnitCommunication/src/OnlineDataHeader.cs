using System.Runtime.InteropServices;

namespace PDUnit.Communication
{
    /// <summary>
    /// Заголовок пакета данных для вывода в реальном времени
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct OnlineDataHeader
    {
        /// <summary>
        /// Частота опроса АЦП
        /// </summary>
        public float Frequency;
        /// <summary>
        /// Количество фреймов в секунду
        /// </summary>
        public byte FramesPerSecond;
        /// <summary>
        /// Текущий номер фрейма в пакете
        /// </summary>
        public byte FrameNumber;
        /// <summary>
        /// Количество зон в пакете
        /// </summary>
        public ushort ZonesPerCycle;
        /// <summary>
        /// Количество периодов в пакете
        /// </summary>
        public ushort CyclesInPacket;
        /// <summary>
        /// Количество каналов в пакете
        /// </summary>
        public ushort ChannelCount;
        /// <summary>
        /// Зарезервированные байты
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Reserve;
    }
}
