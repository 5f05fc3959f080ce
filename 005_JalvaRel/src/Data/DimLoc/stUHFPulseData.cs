/*
 * Fixed 48-byte record for one UHF pulse, laid out in sequence for marshalling.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.DimLoc {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stUHFPulseData {
		public Single Ampl;
        public UInt32 mSin;
        /// <summary>
        /// Two padding bytes follow this field, so RiseTime starts on a 4-byte boundary at offset
        /// 12.
        /// </summary>
        public UInt16 PartOfmSin;
        public Single RiseTime;
        public Single Duration;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public UInt32[] TimeDelta;
        public Single MSTime; // Сутки
        public Single TimeDelay; // Задержка в сутках
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public Single[] Location;    // координаты точек
	}
}
