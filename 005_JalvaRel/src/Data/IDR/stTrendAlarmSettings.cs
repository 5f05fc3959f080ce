using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.IDR
{
    /// <summary>
    /// Структура ТРЕВОГА_наст
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct stTrendAlarmSettings
    {
        /// <summary>
        /// 16 bytes with no padding. Reserv keeps the size even.
        /// </summary>
        public UInt16 DeltaValue;				// Текущий тренд
        /// <summary>
        /// Exactly 2 entries are needed when marshalling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public UInt16[] ZeroValue;			// Текущий тренд
        public UInt16 RisingTrendCoeff;		// Коэфф-т статистики при нарастании
        public UInt16 FallingTrendCoeff;		// Коэфф-т статистики при снижении
        public UInt16 JumpExistCoeff;			// коэффициент  при наличии скачка
        public Byte TrendType;				// Расчет относительно 0 или относительно начального значения
        public Byte JumpType;					// Типа скачка
        public UInt16 Reserv;					// резерв
    }
}
