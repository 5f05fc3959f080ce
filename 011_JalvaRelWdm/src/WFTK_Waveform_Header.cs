/*
 * Defines a packed binary header for waveform data, along with the byte-sized enums for its sample
 * type, data type and units.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Wdm
{
	public enum WFTK_Waveform_SampleType : byte
    {
			WFTK_Waveform_SampleType_int16_t,
			WFTK_Waveform_SampleType_float
    }
		
		public enum WFTK_Waveform_DataType : byte
    {
			WFTK_Waveform_DataType_Current
    }
		
		public enum WFTK_Waveform_DataUnits : byte
    {
			WFTK_Waveform_DataUnits_Ampers
    }

	/// <summary>
	/// Pack=1 removes padding, so the marshalled size is 4+1+1+1+4+8+4+32 = 55 bytes, with Reserve
	/// as a 32-byte inline array.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct WFTK_Waveform_Header
	{
			public UInt32 SampleCount;
			
			public WFTK_Waveform_SampleType SampleType;
			
			public WFTK_Waveform_DataType DataType;
			
			public WFTK_Waveform_DataUnits DataUnits;
			
			public Single AmplitudeFactor;
			
			public UInt64 SamplingRate;
			
			public Int32 AddressReference;
			
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=32)]
			private Byte[] Reserve;
	}
}
