/*
 * Calculated result for one pulse in 40 bytes: date, time, amplitude, two timing values, two
 * coefficients and 12 spare bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.OVM {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stCalcDataDevice {
		public UInt32 Date;
		public UInt32 Time;
		public Single Amplitude;
		public UInt32 TimeHalfWave;
		public UInt32 TimeDamping;
		public Single Kf_Time;
		public Single Kf_Trigger;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
		public Byte[] Rezerved;
	}
}
