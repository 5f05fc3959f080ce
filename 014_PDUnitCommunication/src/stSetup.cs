using System.Runtime.InteropServices;

namespace PDUnit.Communication
{
    #region Enums

    /// <summary>
    /// Restart BT/Wifi behavior
    /// </summary>
    public enum BTRestartMode : byte
    {
        /// <summary>
        /// Restart if connection is lost
        /// </summary>
        LostHeartbeat = 0,

        /// <summary>
        /// Always restart
        /// </summary>
        Always = 1,

        /// <summary>
        /// Never restart
        /// </summary>
        Disabled = 2,
    }

    #endregion

    /// <summary>
    /// Состояние каналов, используемое при установке, считывании и обмене по USB
    /// </summary>
    /// <remarks>
    /// Структура должна быть синхронной с соответствующей в прошивке.
    /// </remarks>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stSetup
    {
        /// <summary>
        /// Номер прибора
        /// </summary>
        public uint DeviceNumber;

        /// <summary>
        /// Настройки трёх каналов и их отображения
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public stChannelSetup[] ChannelSetup;

        /// <summary>
        /// Время до автотурнэфа на батарее
        /// </summary>
        public byte PowerOffTime;

        /// <summary>
        /// Read as one byte because BTRestartMode is declared with a byte base type; a wider base
        /// type would shift every field after it out of line with the device's layout.
        /// </summary>
        public BTRestartMode BTRestartMode;

        /// <summary>
        /// Зарезервированные байты
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 62)]
        public byte[] reserv8;

        /// <summary>
        /// Зарезервированное место под 32-разрядные переменные
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public uint[] reserv32;

        /// <summary>
        /// Holds the place before CRC so the field offsets keep matching the layout the firmware
        /// expects; moving or removing it moves the checksum.
        /// </summary>
        public ushort Align;

        /// <summary>
        /// Контрольная сумма
        /// </summary>
        public ushort CRC;
    }
}
