using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDM30
{
    /// <summary>
    /// ИСП
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stElement
    {
        /// <summary>
        /// Тип
        /// </summary>
        public byte EType; // 0 - Cable 1- expert cable

        /// <summary>
        /// Номер канала
        /// </summary>
        public byte Ch;

        /// <summary>
        /// Тип муфты
        /// <para>
        /// 0 -внешняя, 
        /// </para>
        /// <para>
        /// 1 - сечения кабеля, 
        /// </para>
        /// <para>
        /// 2 - экранировки
        /// </para>
        /// </summary>
        public byte SType; //0 -внешняя, 1 - сечения кабеля, 2 - экранировки

        /// <summary>
        /// Тип соединения:
        /// <para>0 - муфта 0 по напряжению</para>
        /// <para>1 - одинарный уголок</para>
        /// <para>2 - двойной уголок</para>
        /// </summary>
        public byte LType; // 0 - муфта 0 по напряжению 1 - одинарный уголок 2 - двойной уголок

        /// <summary>
        /// Фаза
        /// </summary>
        public byte LPhase; //0 - A, B - 1, C - 2

        /// <summary>
        /// Длина кабеля
        /// </summary>
        public ushort LLen;

        /// <summary>
        /// L1 and L2 are lengths stored alongside LLen.
        /// </summary>
        public ushort L1;

        public ushort L2;

        /// <summary>
        /// 21 bytes hold 20 characters plus one spare byte, presumably a terminator. The encoding
        /// is not defined here.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public byte[] cablename; // string 20 symbols

        /// <summary>
        /// Same layout as cablename.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public byte[] cablemark; // string 20 symbols

        /// <summary>
        /// Коэффициент усиления
        /// </summary>
        public ushort Ku;

        /// <summary>
        /// Byte flag.
        /// </summary>
        public byte PartOfSwitchGear;

        /// <summary>
        /// Padding so the element keeps a fixed size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] reserv;
    }
}
