using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.IDR {
    /// <summary>
    /// Two bytes with 1-byte alignment.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stMeasurementsInfo { 	// информация о расписании замеров срабатывания реле
		public Byte Hour;                         // час
		public Byte Min;                          // минута
	}
}
