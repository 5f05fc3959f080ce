/*
 * Calibration block that holds three stPDChCalibration records inline, one for each
 * partial-discharge channel.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.IDR {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stCalibrationInfo {
		// Калибровка
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public stPDChCalibration[] PDCalibration;         // калибровка каналов ЧР
	}
}
