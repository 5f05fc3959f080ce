/*
 * 44-byte calculation settings: a 32-bit pulse-saving value, then 40 reserved bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.OVM {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stCalculate {
		public UInt32 SavePulses;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
		public Byte[] Rezerved;
	}
}
