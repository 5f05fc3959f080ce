using System.Runtime.InteropServices;

namespace JalvaRel.Data.CtRelay {
    /// <summary>
    /// Two bytes with 1-byte alignment, so 50 entries packed in an array take exactly 100 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stMeasurementsInfo
	{                          // информация о расписании замеров срабатывания реле
		public byte Hour;                           // час
		public byte Min;                            // минута
	}
}
