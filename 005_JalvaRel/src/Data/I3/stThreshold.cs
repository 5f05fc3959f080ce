/*
 * Two one-byte limits, warning then alarm, each in the range 0 to 255.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.I3 {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stThreshold {
		public byte warning;					// порог предупреждения
		public byte alarm;						// порог тревоги
	}
}
