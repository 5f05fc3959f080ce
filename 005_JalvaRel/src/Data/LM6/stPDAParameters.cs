using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.LM6 {
    /// <summary>
    /// 20 bytes: State at 0, then 3 pad bytes so that SumAPD sits at 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct stPDAParameters {
        public byte State;							// Состояние цикла измерений для канала на данный момент

        public UInt32 SumAPD;						// сумма импульсов
        public UInt16 MaxAPD;						// аплитуда максимального импульса
        public UInt16 SredAmpl;						// средняя амплитуда
        public UInt16 SredAmpl_t;					// итерационный коэффициент средней амплитуды
        /// <summary>
        /// Warning and Alarm fill offsets 14 and 15, before the 4-byte reserve.
        /// </summary>
        public Byte Warning;						// порог предупреждения 
        public Byte Alarm;							// порог тревоги
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Reserved;               // резерв

    }
}
