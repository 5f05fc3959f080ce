/*
 * Capture settings record of 92 marshalled bytes that embeds a stCalibrChannel.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.OVM {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stDetailed {
		public UInt32 SizeSave;
		public UInt32 Size;
		public Int32 Threshhold_high;
		public Int32 Threshhold_low;
		public UInt16 Count;
		public Byte KfGain;
		public Byte GPS_Counter;
		/// <summary>
		/// This field starts at offset 20, right after the two byte fields, so no padding comes
		/// before it.
		/// </summary>
		public stCalibrChannel Calibr;
		public Single KfADCtoV;
		public Single ExternKfChannelVolt;
		public Single LatencySignal;
		public UInt32 TimeLatencySignal;
		public UInt16 Count_PPS_32kHz;
		/// <summary>
		/// The reserved bytes end at offset 90, and two padding bytes round the struct up to 92.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
		public Byte[] Rezerved;
	}
}
