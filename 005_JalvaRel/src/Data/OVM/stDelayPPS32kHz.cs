/*
 * Eight-byte timing record: two 16-bit fields, then a 32-bit counter, with no padding.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.OVM {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stDelayPPS32kHz {
		public UInt16 Count;
		public UInt16 Delay1;
		public UInt32 Count32kHz;
	}
}
