using System;

namespace JalvaRel.PdExpert
{
	public static class SmartRoundExtension
	{
		/// <summary>
		/// Rounds to three significant digits, keeping whole numbers whole: 0.012345 gives
		/// 0.0123, 12.345 gives 12.3, 12345.6 gives 12346.
		/// </summary>
		public static double SmartRound(this double value)
		{
			if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
				return value;
			var digits = 2 - (int)Math.Floor(Math.Log10(Math.Abs(value)));
			return Math.Round(value, Math.Min(15, Math.Max(0, digits)));
		}
	}
}
