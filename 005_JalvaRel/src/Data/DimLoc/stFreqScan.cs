using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.DimLoc {
    /// <summary>
    /// About 8240 bytes in total: three 1639-element arrays plus one pad byte before PRPD.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stFreqScan {
		// стурктура данных полосового сканирования по частоте
		public Int32 StartFlag;					// признак начала сканирования, ставит 9999, а после каждого замера обнуляет
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public Int32[] Resolution;				// текущее разрешение для сканирования, выражается в целых кГц
		public Int32 StartFreq;                   // начальная частота для сканирования, выражается в целых кГц
		public Int32 StopFreq;                    // конечная частота для сканирования, выражается в целых кГц
		/// <summary>
		/// Pulses, Power and MeasuredFlag must each hold exactly 1639 elements when marshalled.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1639)]  // стьолько помещается в 8-битном однопроходном сканировании
		public  UInt16[] Pulses;    // массив импульсов внутри полосы
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1639)]  // стьолько помещается в 8-битном однопроходном сканировании
		public Int16[] Power;       // массив энергий внутри полосы
		/// <summary>
		/// 1639 bytes end at offset 8227, so one pad byte precedes PRPD.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1639)]  // стьолько помещается в 8-битном однопроходном сканировании
		public Byte[] MeasuredFlag; // массив флагов измерения - нужен для локализатора, когда закодирована и автонастройка измерения - днажды замерила -потом её не меняем
		public stFreqScanPRPD PRPD;

	}
}
