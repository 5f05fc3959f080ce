/*
 * 12-byte channel calibration: zero line, noise level and two float channel coefficients, with no
 * padding.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.OVM {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stCalibrChannel {
		public UInt16 ZeroLine;
		public UInt16 NoiseLevel;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public Single[] KfChannel;
	}
}
