using System.Runtime.InteropServices;

namespace JalvaRel.Data.CtRelay {
	/// <summary>
	/// The sub-records are embedded by value in this order. Their sizes add up to the offsets of
	/// the later members, so the order must match the device image.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stSetup {
		public stDeviceSetupInfo SetupInfo;                                 // общая настройка
		public stPDSetupInfo PDSetupInfo;                                   // Настройка схем ЧР
		public stGammaSetupInfo GammaSetupInfo;								// Настройка схем измерения Gamma и КТ
		public stInitialParameters InitialParameters;						// Настройка схем срабатывания
		public stCalibrationInfo Calibration;								// Калибровка прибора
	}
}
