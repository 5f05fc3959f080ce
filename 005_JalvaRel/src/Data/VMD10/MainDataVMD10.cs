/*
 * Declares an enum of record kinds and fixed binary layouts. In each struct, the field order, the
 * Pack value and the MarshalAs array lengths decide every byte offset when the struct is marshaled
 * to or from unmanaged memory. Reordering or resizing a field shifts every field after it.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.VMD10
{
	public enum MType
	{
		MType_ElectricalParams = 0,
		MType_DIelectricalParamsTrans = 0x1,
		MType_DIelectricalParamsStandartCap = 0x2,
		MType_DIelectricalParamsStandartRes = 0x3,
		MType_DIelectricalParamsRelativeSch = 0x4,
		MType_PDParams = 0x5,
		MType_PDCalibrate = 0x6,
		/// <summary>
		/// Equals the number of members declared before it, 0 through 6.
		/// </summary>
		RegParamsCount = 0x7
	}

	/// <summary>
	/// Pack 4: the two floats fill bytes 0–7, _channel sits at 8, and padding rounds the size to
	/// 12.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct stPDCalibrationParameters
	{
		private float _pulseRate_Cal;

		private float _injectedCharge;

		private byte _channel;
	}

	/// <summary>
	/// Pack 4, 44 bytes: 12 bytes of ushorts, then 24 bytes of uints starting at 12, then 8 bytes
	/// of floats.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct stPDFilterSetup
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		private ushort[] _filterSettings;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		private uint[] _filterParam;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		private float[] _filterParamAdd;
	}

	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public partial struct stPDPulseInfo
	{
		private short _posAmpl;

		private ushort _posAmplNum;

		private short _negAmpl;

		private ushort _negAmplNum;

		private ushort _polarity;

		private ushort _pDChannel;

		private float _posFreq;

		private float _negFreq;

		private float _timeDelay;

		private float _duration;

		private ushort _triggerDelayHF;

		private ushort _triggerDelayUHF;

		private double _timeOfArrival;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		private ushort[] _harmonics;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		private byte[] _reserved;
	}

	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct stParamDiagFiltr
	{
		/// <summary>
		/// Six bytes; Pack 4 adds no padding because every field is one byte wide.
		/// </summary>
		private byte _calcType;

		private byte _minCountPercent;

		private byte _groupCountPercent;

		private byte _minPowerPercent;

		private byte _minAvgPowerPercent;

		private byte _maxPowerPercent;
	}

	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct stZkParameters
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		private float[] reserved;
	}
}
