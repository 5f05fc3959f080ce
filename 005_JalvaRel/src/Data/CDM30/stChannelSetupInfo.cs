using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDM30
{
    /// <summary>
    /// With Pack = 4, ChannelSensitivity is aligned to offset 4, leaving 3 padding bytes after On.
    /// Any field change moves every offset that follows.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChannelSetupInfo
    {
        /// <summary>
        /// Признак включения канала
        /// </summary>
        public byte On;

        /// <summary>
        /// Амплитуда
        /// </summary>
        public float ChannelSensitivity; //0 .. 99.99 mV

        /// <summary>
        /// Решетка полярности
        /// </summary>
        public byte CHPhase;

        /// <summary>
        /// Время удержания
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] P;

        /// <summary>
        /// Фильтр ВЧ
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] Filter;

        /// <summary>
        /// ФНЧ
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] Falling;

        /// <summary>
        /// Источник запуска
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Source;

        /// <summary>
        /// Смещение амплитуды
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] AmplitudeShift;

        /// <summary>
        /// Every ByValArray field must be set to exactly its SizeConst length before marshalling,
        /// or marshalling will fail.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ThirtyPercents;

        /// <summary>
        /// This is signed, unlike the neighbouring byte arrays, so each of the four delays may be
        /// negative.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public sbyte[] TOADelay;

        /// <summary>
        /// The layout also keeps two ushorts here for gain and cable length; their units are not
        /// given.
        /// </summary>
        public ushort Ku;

        public ushort CableLength;

        /// <summary>
        /// См. поле Element
        /// </summary>
        public ushort SchemeElement;

        /// <summary>
        /// The byte fields are treated as flags; nonzero is taken as set.
        /// </summary>
        public byte DontSaveTDR;

        public byte PartOfSwitchGear;

        /// <summary>
        /// Two values, with the range noted in the trailing comment. The uint members are aligned
        /// to 4 bytes, so padding may come before them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public uint[] PpC; // 2 штуки от     0.00 мВ до 10м в на Mv 
    }
}
