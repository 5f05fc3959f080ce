using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

namespace JalvaRel.PdExpert
{
	public class EnvelPattern
	{
		private const int PHASEGROUPZONE = 30;

		/// <summary>
		/// Zone boundaries 0, 30, ..., 360 degrees; 13 values.
		/// </summary>
		private static readonly int[] ZONES = EnvelPattern.GetZones().ToArray();

		public bool IsMadeFromOnePeak { get; set; }

		/// <summary>
		/// A + B
		/// </summary>
		public uint TotalCount { get; set; }

		/// <summary>
		/// 0 для 1:1
		/// 1 для 1:4; -1 для 4:1
		/// 2 для 1:8; -2 для 8:1
		/// </summary>
		/// <returns></returns>
		public int GetRatioGroup()
		{
			double powerSumA = this.PowerA / this.Parent.SumEnv;
			double powerSumB = this.PowerB / this.Parent.SumEnv;
			double sumMin = Math.Min(powerSumA, powerSumB);
			double sumMax = Math.Max(powerSumA, powerSumB);
			// Min/max power share mapped from 0..1 to 0..2 and rounded, signed positive when A is
			// stronger; e.g. shares 0.2 and 0.8 give 0.25 -> 0.5 -> 1 (0.5 rounds to even 0).
			double rootMaxValue = EnvelTools.Scale(sumMin / sumMax, 0, 1, 0, 2);
			int rootMaxValueRounded = (int)Math.Round(rootMaxValue);

			return (powerSumA > powerSumB) ? rootMaxValueRounded : rootMaxValueRounded * -1;
		}
		public static int? CombinedRatioGroup(EnvelPattern a, EnvelPattern b)
		{
			int aVal = a.GetRatioGroup();
			int bVal = b.GetRatioGroup();
			// Groups more than one apart yield null; otherwise the mean is rounded to even, e.g. 1
			// and 2 give 2.
			if (Math.Abs(aVal - bVal) < 2)
			{
				return (int)Math.Round((double)(aVal + bVal) / 2);
			}
			return null;
		}


		public IEnumerable<KeyValuePair<float, double>> GetCentersAndWidths()
		{
			// Widths converted from degrees back to data points.
			yield return new KeyValuePair<float, double>(A, WidthA / Parent.PhaseWindow);
			yield return new KeyValuePair<float, double>(B, WidthB / Parent.PhaseWindow);
		}

		public Envel Parent { get; set; }
		public float A { get; set; }

		public float B { get; set; }
		public float PhaseMin { get; set; }

		public float PhaseMax { get; set; }
		public double Diff { get; set; }

		/// <summary>
		/// Суммарная мощность в обеих огибающих
		/// </summary>
		public double Power => this.PowerA + this.PowerB;
		public double PowerA { get; set; }

		public double PowerB { get; set; }
		/// <summary>
		/// Минимальную составляющую поделили бы на максимальную причём максимальную не между результатами А и Б, между абсолютным для огибающей.
		/// </summary>
		public double Min2GMax { get; set; }

		/// <summary>
		/// Максимальную составляющую поделили бы на максимальную для огибающей.
		/// </summary>
		public double Max2GMax { get; set; }

		/// <summary>
		/// Минимальную составляющую поделили бы на максимальную между результатом А и В
		/// </summary>
		public double Min2Max { get; set; }

		/// <summary>
		/// Какая из огибающих имеет большую мощность?
		/// </summary>
		public bool ABigger { get; set; }

		/// <summary>
		/// Ширина огибающей А
		/// </summary>
		public double WidthA { get; set; }

		/// <summary>
		/// Ширина огибающей В
		/// </summary>
		public double WidthB { get; set; }

		/// <summary>
		/// Какая из огибающих А и В больше?
		/// </summary>
		public double MaxWidth => Math.Max(this.WidthA, this.WidthB);

		public double MinWidth => Math.Min(this.WidthA, this.WidthB);

		private static void OutError(Exception e)
		{
		}

		/// <summary>
		/// dBmV
		/// </summary>
		public double AmpA { get; set; }

		/// <summary>
		/// dBmV
		/// </summary>
		public double AmpB { get; set; }

		/// <summary>
		/// Угол между осью абцисс и прямой, прведённой через области возрастания и убывания сигнала (скоса к вершине передней полки; slope - скат, покат, покатость)
		/// </summary>
		public double AngleSlopeA1 { get; set; }
		/// <summary>
		/// Угол между осью абцисс и прямой, прведённой через области возрастания и убывания сигнала (скоса к задней полке; slope - скат, покат, покатость)
		/// </summary>
		public double AngleSlopeA2 { get; set; }
		/// <summary>
		/// Угол между осью абцисс и прямой, прведённой через области возрастания и убывания сигнала (скоса к вершине передней полки; slope - скат, покат, покатость)
		/// </summary>
		public double AngleSlopeB1 { get; set; }
		/// <summary>
		/// Угол между осью абцисс и прямой, прведённой через области возрастания и убывания сигнала (скоса к задней полке; slope - скат, покат, покатость)
		/// </summary>
		public double AngleSlopeB2 { get; set; }

		public double CalculateEnergy()
		{
			try
			{
				double width = Math.Max(this.WidthA, this.WidthB);
				// Both peaks are summed over the larger width; any exception returns 0.
				return (EnergyOn(this.PhaseMin, width) + EnergyOn(this.PhaseMax, width));
			}
			catch (Exception e)
			{
				OutError(e);
				return 0;
			}
		}

		private double EnergyOn(double phase, double width)
		{
			double result = 0;
			int prepdH = this.Parent.Prpd.Matrix.GetLength(0);
			int prepdW = this.Parent.Prpd.Matrix.GetLength(1);
			var widthH = width / 2d;
			// Phase window mapped to matrix rows; no wrap is applied, so windows crossing 0 or 360
			// are clipped or go out of range.
			var start = (int)EnvelTools.Scale(phase - widthH, 0, 360, 0, prepdH - 1);
			var end = (int)EnvelTools.Scale(phase + widthH, 0, 360, 0, prepdH - 1);
			for (int y = start; y < end; y++)
			{
				for (int x = 0; x < prepdW; x++)
				{
					if (this.Parent.Prpd.Matrix[y, x] > 0)
					{
						result += EnvelTools.Scale(x, 0, prepdW - 1, this.Parent.Prpd.Min, this.Parent.Prpd.Max).FromDbmsPwr() * this.Parent.Prpd.Matrix[y, x];
					}
				}
			}
			// Energy is normalised per unit of duration, scaled by one million.
			result *= (1000000d / this.Parent.Prpd.Duration);

			return result;
		}

		private static List<int> GetZones()
		{
			var result = new List<int>();
			for (int i = 0; i <= 360; i += EnvelPattern.PHASEGROUPZONE)
			{
				result.Add(i);
			}
			return result;
		}

		/// <summary>
		/// Формирует номер зоны для данной пары огибающих, по следующему принципу:
		/// Полученное значение в градусах является базисом для указания номера "зоны":
		/// 0
		/// 30
		/// 60
		/// 90
		/// 120
		/// 150
		/// 180
		/// 210
		/// 240
		/// 270
		/// 300
		/// 330
		/// 360 что равно 0
		/// </summary>
		/// <returns></returns>
		public static int PhaseGroup(EnvelPattern a, EnvelPattern b)
		{
			var a_a = a.PhaseMin;
			var b_a = b.PhaseMin;

			var phaseCenter = (a_a + b_a) / 2d;

			// Nearest zone to the mean of the two PhaseMin values; on a tie the lower zone wins
			// because OrderBy keeps order.
			return EnvelPattern.ZONES.OrderBy(z => Math.Abs(z - phaseCenter)).First();
		}

		private static double NormalizeSlope(double value)
		{
			return EnvelTools.Scale(Math.Abs(value), 0, 90, 0, 1);
		}

		public double SlopeFactorA
		{
			get
			{
				var slope1 = NormalizeSlope(this.AngleSlopeA1);
				var slope2 = NormalizeSlope(this.AngleSlopeA2);

				//Должен быть близок к 1. При значениях > 1 слишком минимальикс. При значениях < 1 скорее всего максимуми
				return Math.Abs(slope1 / slope2);
			}
		}
		public double SlopeFactorB
		{
			get
			{
				var slope1 = NormalizeSlope(this.AngleSlopeB1);
				var slope2 = NormalizeSlope(this.AngleSlopeB2);

				//Должен быть близок к 1. При значениях > 1 слишком минимальикс. При значениях < 1 скорее всего максимуми
				return Math.Abs(slope1 / slope2);
			}
		}
		/// <summary>
		/// Количество пиков в комбинации
		/// </summary>
		public int PeakA { get; set; }
		/// <summary>
		/// Количество пиков в комбинации
		/// </summary>
		public int PeakB { get; set; }
		/// <summary>
		/// Количество пиков в комбинации
		/// </summary>
		public int MaxPeakCount => Math.Max(this.PeakA, this.PeakB);
		public double Amp { get; set; }

		public double AmpLinear { get; set; }
		public bool IsMarkedAsNoise { get; set; }

		public bool Contains(float a, float b)
		{
			// Matches the pair in either order, compared by exact float equality.
			return (this.A.Equals(a) && this.B.Equals(b)) || (this.A.Equals(b) && this.B.Equals(a));
		}

		private static Dictionary<string, PropertyInfo> GetProperties()
		{
			var result = new Dictionary<string, PropertyInfo>();
			var type = typeof(EnvelPattern);
			var props = type.GetProperties();
			foreach (var p in props)
			{
				// Keeps the first property found when names repeat.
				if (!result.ContainsKey(p.Name))
				{
					result.Add(p.Name, p);
				}
			}

			return result;
		}
		static Dictionary<string, PropertyInfo> Properties { get; } = GetProperties();

		/// <summary>
		/// Returns numeric property values by name; unknown names, null and non-convertible values
		/// give null.
		/// </summary>
		public double? GetValue(string propertyName)
		{
			PropertyInfo p;
			if (Properties.TryGetValue(propertyName, out p))
			{
				var obj = p.GetValue(this, null);
				if(obj is double)
				{
					return (double)obj;
				}
				var convertible = obj as IConvertible;
				if (convertible != null)
				{
					return Convert.ToDouble(convertible);
				}
			}

			return null;
		}

		public double EnvMax { get; set; } = Double.MinValue;

	}
}
