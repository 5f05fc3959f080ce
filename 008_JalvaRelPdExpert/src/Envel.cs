using System.Linq;
using System;
using System.Collections.Generic;
using netExtensionLib.Asqr;

namespace JalvaRel.PdExpert
{
	public class Envel
	{
		/// <summary>
		/// Номер в списке Prpd.Envels.
		/// При разделении огибающей на две части фактом разделения считается каждый новый "субведущий" элемент.
		/// </summary>
		public int SplitGroup { get; set; }

		public double AveragePrpdAmplitude { get; set; } = Double.NaN;

		public double StdDev { get; set; } = Double.NaN;
		/// <summary>
		/// Если огибающую поделили на несколько частей, присоединяем ссылки на фрагменты разделения.
		/// Список должен быть пуст, если огибающая не поделена.
		/// </summary>
		public List<Envel> Subs { get; } = new List<Envel>();
		/// <summary>
		/// Если в многопиковые огибающие имеют схожесть, то получается комбинации (их координаты) присоединяем сюда.
		/// Необязательно должен быть со списком {Subs}.
		/// </summary>
		public List<EnvelPattern> Combs { get; } = new List<EnvelPattern>();

		/// <summary>
		/// После проведения процедуры анализа огибающей,
		/// в Subs формируются фрагменты, которые будут для дальнейшего анализа.
		/// </summary>
		public void CheckSubs()
		{
			// Sub statistics are filled only for a split into exactly two parts of a non-HF
			// matrix; otherwise they stay NaN.
			if (Subs.Count == 2 && Prpd != null && !Prpd.IsHf)
			{
				foreach (var sub in Subs)
				{
					sub.AveragePrpdAmplitude = GetAvgAmp(sub);
					sub.StdDev = CalculateStdDev(sub);
				}
			}
		}

		/// <param name="position">Значащая часть позиции - дробная</param>
		public double PowerFromEnvel(double position)
		{
			if (Data == null) return 0;
			// Rounds, then wraps the index around the phase circle; e.g. with 360 points, -1 maps
			// to 359 and 361 to 1.
			var index = (int)Math.Round(position) % Data.Length;
			if (index < 0) index += Data.Length;
			return Data[index];
		}


		private static void OutError(Exception e)
		{
		}
		/// <summary>
		/// Высчитывает среднеквадратичное отклонение между нормированной позицией и реальной для каждой отдельной фазовой позиции
		/// </summary>
		/// <param name="envel"></param>
		/// <returns></returns>
		private static double CalculateStdDev(Envel envel)
		{
			try
			{
				if (envel.Prpd == null) return double.NaN;

				var outH = envel.Prpd.Matrix.GetLength(0);
				var outW = envel.Prpd.Matrix.GetLength(1);
				var avg = 0.0;
				var count = 0u;
				for (var x = 0; x < outH; x++)
				{
					for (var y = 0; y < outW; y++)
					{
						if (envel.Prpd.Matrix[x, y] > 0)
						{
							// Mean row position weighted by pulse count; the long cast keeps the
							// product from overflowing uint.
							avg += y * (long)envel.Prpd.Matrix[x, y];
							count += envel.Prpd.Matrix[x, y];
						}
					}
				}
				// An all-zero matrix yields NaN rather than a division by zero.
				if (count == 0) return double.NaN;

				avg /= count;

				var sigma = 0.0;
				for (var y = 0; y < outH; y++)
				{
					for (var x = 0; x < outW; x++)
					{
						if (envel.Prpd.Matrix[y, x] > 0)
						{
							sigma += Math.Pow(x - avg, 2) * envel.Prpd.Matrix[y, x];
						}
					}
				}

				// Sample deviation (count - 1) in cells, rescaled from the 0..outW-1 axis to the
				// amplitude span; a count of 1 divides by zero and gives infinity or NaN.
				var result = EnvelTools.Scale(Math.Sqrt(sigma / (count - 1)), 0, outW - 1, 0, Math.Abs(envel.Prpd.Max - envel.Prpd.Min));

				return result;
			}
			catch (Exception ex)
			{
				OutError(ex);
				return double.NaN;
			}
		}
		private static double GetAvgAmp(Envel envel)
		{
			try
			{
				if (envel.Prpd == null) return double.NaN;
				var outH = envel.Prpd.Matrix.GetLength(0);
				var outW = envel.Prpd.Matrix.GetLength(1);

				var avg = 0.0;
				var count = 0u;
				for (var x = 0; x < outH; x++)
				{
					for (var y = 0; y < outW; y++)
					{
						if (envel.Prpd.Matrix[x, y] > 0)
						{
							avg += y * (long)envel.Prpd.Matrix[x, y];
							count += envel.Prpd.Matrix[x, y];
						}
					}
				}
				if (count == 0) return double.NaN;

				avg /= count;

				// Weighted mean cell index mapped onto the Min..Max amplitude scale.
				return EnvelTools.Scale(avg, 0, outW - 1, envel.Prpd.Min, envel.Prpd.Max);
			}
			catch (Exception ex)
			{
				OutError(ex);
				return double.NaN;
			}
		}

		/// <summary>
		/// Enumerates <see cref="Subs"/> or self reference if no Subs
		/// </summary>
		/// <returns></returns>
		public IEnumerable<Envel> ForAnalyze()
		{
			// Callers analyse the fragments when the envelope was split, otherwise the envelope
			// itself.
			if (Subs.Count > 0)
			{
				return Subs;
			}
			return new[] { this };
		}

		/// <summary>
		/// Находится ли числовой ряд в линейной шкале. По умолчанию dBmV.
		/// </summary>
		public bool IsLinear { get; set; }
		/// <summary>
		/// В градусах
		/// </summary>
		public int RangeOfPeak { get; set; }

		public double AverageEnv { get; set; }
		public double SumEnv { get; set; }
		public int Channel { get; set; }
		public object Source { get; set; }
		public TransferMatrix Prpd { get; set; }
		public EnvelType Type { get; set; }

		/// <summary>
		/// Значения не нормализованы. Совпадают с Prpd.Min и Max
		/// </summary>
		public float[] Data { get; set; }

		/// <summary>
		/// Размер одной фазовой группы в градусах
		/// </summary>
		public float PhaseWindow => 360 / (float)Data.Length;

		/// <summary>
		/// Содержит список всех выделенных комбинаций для данной огибающей 
		/// </summary>
		public IEnumerable<EnvelPattern> ActualCombs => ForAnalyze().SelectMany(e => e.Combs);

		public double MaxPower { get; set; }

		public double Power(float peak)
		{
			var sum = 0.0;
			if (Prpd.IsHf)
			{
				// Window of RangeOfPeak points centred on the rounded peak, clipped to the data;
				// the end index is exclusive in the loops below.
				var startIndex = Math.Max(0, (int)Math.Round(peak) - (RangeOfPeak / 2));
				var endIndex = Math.Min(Data.Length - 1, (int)Math.Round(peak) + (RangeOfPeak / 2));

				//ВЧ матрица гораздо быстрее высчитывает когда в ней не гуляют циклы            
				var h = Prpd.Matrix.GetLength(0);
				var w = Prpd.Matrix.GetLength(1);
				for (var px = 0; px < w; px++)
				{
					for (var py = startIndex; py < endIndex; py++)
					{
						if (Prpd.Matrix[py, px] > 0)
						{
							// HF power weights each cell's absolute amplitude by its pulse count,
							// divided by the measurement duration.
							sum += Math.Abs(EnvelTools.Scale(px, 0, w - 1, Prpd.Min, Prpd.Max)) * Prpd.Matrix[py, px];
						}
					}
				}
				return sum / Prpd.Duration;
			}
			return SimpleEnvSum(peak);
		}

		public double SimpleEnvSum(float peak)
		{
			var start = Math.Max(0, (int)Math.Round(peak) - (RangeOfPeak / 2));
			var end = Math.Min(Data.Length - 1, (int)Math.Round(peak) + (RangeOfPeak / 2));
			var sum = 0d;
			for (int i = start; i < end; i++)
			{
				sum += Data[i];
			}
			return sum / Prpd.Duration;
		}

		public double EnvMax(float peak)
		{
			var start = Math.Max(0, (int)Math.Round(peak) - (RangeOfPeak / 2));
			var end = Math.Min(Data.Length - 1, (int)Math.Round(peak) + (RangeOfPeak / 2));
			// Returns double.MinValue when the clipped window is empty.
			var max = double.MinValue;
			for (int i = start; i < end; i++)
			{
				if (Data[i] > max)
					if (Data[i] > max)
						max = Data[i];
			}
			return max;
		}

		public double Width(float peak)
		{
			try
			{
				var max = double.MinValue;
				var start = Math.Max(0, (int)Math.Round(peak) - (RangeOfPeak / 2));
				var end = Math.Min(Data.Length - 1, (int)Math.Round(peak) + (RangeOfPeak / 2));
				// Starts at the given peak, then moves to the highest point inside the window.
				var maxIndex = (int)peak;
				if (maxIndex < 0) return 0;
				//нашли бОльший пик
				for (var i = start; i < end; i++)
				{
					if (Data[i] > max)
					{
						maxIndex = i;
						max = Data[i];
					}
				}

				// The walk stops below 30% of the peak or when the signal rises again; points
				// under 50% set the new running minimum.
				var minBorder = max * .5;
				var minThreshold = max * .3;

				//l
				var curMin = Data[maxIndex];
				for (var i = maxIndex; i >= 0; i--)
				{
					start = i;

					if (Data[i] < minThreshold || Data[i] > curMin)
					{
						break;
					}

					if (Data[i] < minBorder)
					{
						curMin = Data[i];
					}
				}

				//r
				curMin = Data[maxIndex];
				for (var i = maxIndex; i < Data.Length; i++)
				{
					end = i;
					if (Data[i] < minThreshold || Data[i] > curMin)
					{
						break;
					}

					if (Data[i] < minBorder)
					{
						curMin = Data[i];
					}
				}

				// Width in degrees from the two stop points; on any exception a fixed 20 is
				// returned.
				return Math.Abs(end - start) * PhaseWindow;
			}
			catch (Exception ex)
			{
				OutError(ex);
				return 20;
			}
		}
		/// <param name="ignoreThresholds">Если истина, учитывает все импульсы в указанной области, вне зависимости от их количества</param>
		public double Amp(float peak, double width, out uint pulseCount, bool ignoreThresholds = false)
		{
			pulseCount = 0;
			//Высота и ширина выходной матрицы
			var h = Prpd.Matrix.GetLength(0);
			var w = Prpd.Matrix.GetLength(1);

			// With thresholds ignored the window is at least 40 degrees wide.
			if (ignoreThresholds && width < 40)
			{
				width = 40;
			}

			// Peak and width are mapped from data points and degrees onto matrix rows.
			var maxIndex = (int)Math.Round(EnvelTools.Scale(peak, 0, Data.Length - 1, 0, h - 1));
			var fWindow = (int)Math.Round(EnvelTools.Scale(width, 0, 360, 0, h - 1));
			var start = Math.Max(0, maxIndex - (fWindow / 2));
			var end = Math.Min(h - 1, maxIndex + (fWindow / 2));
			// Pulse count bounds scale with Duration*50; below 1000 fixed bounds of 3 and 30
			// apply. E.g. Duration*50 = 200000 gives 2 and 100.
			var thrLow = (Prpd.Duration * 50) * 0.00001;
			var thrHigh = (Prpd.Duration * 50) * 0.0005;

			if ((Prpd.Duration * 50) < 1000)
			{
				thrLow = 3;
				thrHigh = 30;
			}

			if (ignoreThresholds)
			{
				thrLow = double.MinValue;
				thrHigh = double.MaxValue;
			}
			var rCount = 0u;
			var resSum = 0u;
			var pwrSum = 0.0;

			if (Prpd.IsHf)
			{
				//Всякий раз способ обработки ВЧ матрицы отличен от НЧ и СЧ.
				var allCells = new List<PrpdCell>();
				for (var x = 0; x < w; x++)
				{
					for (var y = start; y < end; y++)
					{
						if (Prpd.Matrix[y, x] > 0)
						{
							pulseCount += Prpd.Matrix[y, x];
							allCells.Add(
								new PrpdCell((float)Math.Abs(EnvelTools.Scale(x, 0, w - 1, Prpd.Min, Prpd.Max)),
									Prpd.Matrix[y, x])
							);
						}
					}
				}

				var index = 0;
				// Cells are added from the highest amplitude down; only the running count lying
				// between the bounds enters the average.
				foreach (var cell in allCells
					//запускаем поиск от больших значений
					.OrderByDescending(c => c.Amp))
				{
					rCount += cell.Count;
					if (rCount > thrLow & rCount < thrHigh)
					{
						resSum += cell.Count;
						pwrSum += cell.Count * cell.Amp;
					}
					else if (index == 0 && rCount > thrHigh) //даже ели первый результат за пределами нормы, должны хоть что-то вернуть
					{
						resSum += cell.Count;
						pwrSum += cell.Count * cell.Amp;
					}
					index++;
				}

				if (resSum > 0)
				{
					//Как с большими так и с малыми импульсами уровень повысился сравнительно со старым алгоритмом.
					//Потому что используются небольшие в сравнении с обычной матрицей, границы.
					return pwrSum / resSum;
				}
			}
			else
			{
				// Columns are scanned from the highest amplitude bin down, so the bounds select
				// the strongest pulses.
				for (var x = w - 1; x >= 0; x--) //поиск по гистограмме
				{
					for (var y = start; y < end; y++)
					{
						if (Prpd.Matrix[y, x] > 0)
						{
							pulseCount += Prpd.Matrix[y, x];

							rCount += Prpd.Matrix[y, x];
							if ((rCount > thrLow) & (rCount < thrHigh))
							{
								resSum += Prpd.Matrix[y, x];
								pwrSum += x * Prpd.Matrix[y, x];
							}
						}
					}
				}
				if (resSum > 0)
				{
					return EnvelTools.Scale(pwrSum / resSum, 0, w - 1, Prpd.Min, Prpd.Max);
				}
			}

			// NaN when no pulses fall within the bounds.
			return Double.NaN;
		}

		private List<float> Slope(float peak, double width, bool front)
		{
			try
			{
				var maxIndex = (int)Math.Round(peak);
				// Negative rounded peaks wrap around to the end of the data.
				if (maxIndex < 0) maxIndex = Data.Length + maxIndex;
				var fWindow = (int)Math.Round(width / PhaseWindow);

				if (Data == null || maxIndex < 0 || maxIndex >= Data.Length)
				{
					return null;
				}
				int start;
				int end;

				if (front)
				{
					start = Math.Max(0, maxIndex - (fWindow / 2));
					end = maxIndex;
				}
				else
				{
					start = maxIndex;
					end = Math.Min(Data.Length - 1, maxIndex + (fWindow / 2));
				}

				var result = new List<float>();

				var maxIndex2 = 0;
				var max2 = double.MinValue;

				for (var i = start; i <= end; i++)
				{
					if (Data[i] > max2)
					{
						maxIndex2 = i;
						max2 = Data[i];
					}
				}
				// After finding the local maximum in the half window, the window is re-centred on
				// it and only points above 30% of it are kept.
				var threshold2 = max2 * .3;

				if (front)
				{
					start = Math.Max(0, maxIndex2 - (fWindow / 2));
					end = maxIndex2;
				}
				else
				{
					start = maxIndex2;
					end = Math.Min(Data.Length - 1, maxIndex2 + (fWindow / 2));
				}

				for (var i = start; i <= end; i++)
				{
					if (Data[i] > threshold2)
						result.Add(Data[i]);
				}

				return result;
			}
			catch (Exception ex)
			{
				OutError(ex);
				return null;
			}
		}

		private int PeakCount(float peak, double width)
		{
			var maxIndex = (int)Math.Round(peak);
			var fWindow = (int)Math.Round(width / PhaseWindow);
			var start = Math.Max(0, maxIndex - (fWindow / 2));
			var end = Math.Min(Data.Length - 1, maxIndex + (fWindow / 2));

			var slope = new List<float>();

			for (var i = start; i <= end; i++)
			{
				slope.Add(Data[i]);
			}

			// Peaks in the window are counted as distinct only if they differ by more than 1% from
			// the previously kept one.
			var peaks = EnvelTools.FindPeaks(slope, 6);

			var sigPeaks = new List<int>();

			foreach (var p in peaks.OrderBy(i => i))
			{
				if (sigPeaks.Count == 0)
					sigPeaks.Add(p);
				else
				{
					var cur = slope[p];
					var last = slope[sigPeaks[sigPeaks.Count - 1]];
					//если текущий пик более чем на один процент меньше последнего, считаем его за вершину
					if (!((Math.Min(cur, last) / Math.Max(cur, last)) > 0.99))
					{
						sigPeaks.Add(p);
					}
				}
			}

			return sigPeaks.Count;
		}

		private struct PrpdCell
		{
			public float Amp;
			public uint Count;

			public PrpdCell(float amp, uint count)
			{
				Amp = amp;
				Count = count;
			}
		}


		private double Angle(List<float> slope)
		{
			if (slope == null || slope.Count < 2) return double.NaN;

			var values = new double[2, slope.Count];
			for (var i = 0; i < slope.Count; i++)
			{
				values[0, i] = EnvelTools.Scale(i, 0, Data.Length - 1, 0, 1);
				// x is normalised over the whole data length and y over MaxPower, so the angle
				// compares the shape at one scale.
				values[1, i] = EnvelTools.Scale(slope[i], 0, MaxPower, 0, 1);
			}

			// The fit's Tx[1] is used as a slope; atan turns it into degrees.
			var a = new ASqr(values, slope.Count, 1, 1, 1, 2);
			var angle = ConvertRadiansToDegrees(Math.Atan(a.Tx[1]));


			return angle;
		}

		public static double ConvertRadiansToDegrees(double radians)
		{
			var degrees = (180 / Math.PI) * radians;
			return (degrees);
		}

		public void CombParameters(bool useAmplitudeLimits)
		{
			foreach (var comb in Combs)
			{
				//минимальная мощность, поделённая на максимальную, между двумя пиками
				comb.Min2Max = Math.Min(comb.PowerA, comb.PowerB) / Math.Max(comb.PowerA, comb.PowerB);

				//минимальная мощность, поделённая на максимальную в огибающей
				comb.Min2GMax = Math.Min(comb.PowerA, comb.PowerB) / MaxPower;

				//максимальная мощность
				comb.Max2GMax = Math.Max(comb.PowerA, comb.PowerB) / MaxPower;

				//ширина первой огибаюшей
				comb.WidthA = Width(comb.A);
				//ширина второй огибаюшей
				comb.WidthB = Width(comb.B);

				//формируем параметры амплитуд для комбинации огибающих
				uint pulseCountA;
				// useAmplitudeLimits false means the pulse count bounds are ignored.
				comb.AmpA = Amp(comb.A, comb.WidthA, out pulseCountA, !useAmplitudeLimits);
				uint pulseCountB;
				comb.AmpB = Amp(comb.B, comb.WidthB, out pulseCountB, !useAmplitudeLimits);
				comb.TotalCount = pulseCountA + pulseCountB;

				comb.AngleSlopeA1 = Angle(Slope(comb.A, comb.WidthA, true));
				comb.AngleSlopeA2 = Angle(Slope(comb.A, comb.WidthA, false));
				// B's slopes use WidthB, as PeakB does.
				comb.AngleSlopeB1 = Angle(Slope(comb.B, comb.WidthB, true));
				comb.AngleSlopeB2 = Angle(Slope(comb.B, comb.WidthB, false));

				comb.PeakA = PeakCount(comb.A, comb.WidthA);
				comb.PeakB = PeakCount(comb.B, comb.WidthB);

				// Peak positions converted from data points to degrees.
				comb.PhaseMin = Math.Min(comb.A, comb.B) * PhaseWindow;
				comb.PhaseMax = Math.Max(comb.A, comb.B) * PhaseWindow;

				comb.ABigger = comb.PowerA > comb.PowerB;

				comb.Amp = Math.Max(comb.AmpA, comb.AmpB);

				if (IsLinear)
				{
					comb.AmpLinear = comb.Amp;
				}
				else
				{
					// Amplitudes held in dBmV are converted to linear volts.
					comb.AmpLinear = comb.Amp.FromDbmsVolts();
				}
			}
		}
	}
}
