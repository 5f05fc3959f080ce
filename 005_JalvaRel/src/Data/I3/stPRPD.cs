using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.I3 {
    /// <summary>
    /// Two bytes with 1-byte alignment and no padding. These are the grid dimensions, not the data.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stPRPD {                           // структура, в которой хранятся данные для одной точки 
		public Byte phase_cells;					// Количество ячеек по фазе
		public Byte ampl_cells;						// Количество ячеек по амплитуде
	}
}
