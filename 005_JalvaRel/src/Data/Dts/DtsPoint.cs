using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.Dts {
	/// <summary>
	/// 8 bytes per point, so a point array can be read as a flat sequence of float pairs.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct DtsPoint {                     // структура, в которой хранятся данные для одной точки оптоволокна 
		public Single X;                         // Расстояние в метрах в точку измерения
		public Single Y;                         // Температура в точке измерения
	}
}
