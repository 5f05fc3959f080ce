/*
 * A pulse count followed by three inline stCalcDataDevice records, 124 bytes; the type is internal
 * to the assembly.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.OVM {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	struct stCalcDataPulse {
		public UInt32 CountPulses;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public stCalcDataDevice[] Pulse;
	}
}
