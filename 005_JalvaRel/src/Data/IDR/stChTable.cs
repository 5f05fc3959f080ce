/*
 * Fixed table of 1536 unsigned 16-bit values, 3072 bytes when marshalled.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.IDR {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stChTable {
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1536)]
		public UInt16[] Value;
	}
}
