/*
 * Eight-byte block header: a 32-bit size, a 16-bit CRC, an archive flag byte and one spare byte,
 * with no padding.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.OVM {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stBlockDataParam {
		public UInt32 SizeBlock;
		public UInt16 CRC;
		public Byte ArchiveData;
		public Byte Rezerved;
	}
}
