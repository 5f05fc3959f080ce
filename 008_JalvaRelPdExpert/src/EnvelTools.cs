/*
 * Turns a two-dimensional pulse matrix into a 128-bin weighted envelope, and offers peak search,
 * correlation and pairing helpers. The GetEnvel overloads convert a channel or matrix into a
 * TransferMatrix and pass it to the core GetEnvel. The core weights each nonzero cell by the level
 * of its second index, adds it to the bin for its first index, and smooths the bins with a
 * three-point average. FindPeaksInExtended treats an array as a ring through GetIndex and Range,
 * while FindPeaks treats it as a bounded line. AllCombs and FindCombs build unordered pairs
 * without repeats.
 */
using JalvaRel.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;

namespace JalvaRel.PdExpert
{
	public static class EnvelTools
	{
		/// <summary>
		/// Offsets to the eight neighbours at distance one and the eight at distance two, along
		/// rows, columns and diagonals.
		/// </summary>
		private static readonly int[][] directions = new int[][] { 
			new [] { -1,-1},
			new [] { -1,0},
			new [] { -1,1},
			new [] { 0,1},

			new [] { 1,1},
			new [] { 1,0},
			new [] { 1,-1},
			new [] { 0,-1},

			new [] { -2,-2},
			new [] { -2,0},
			new [] { -2,2},
			new [] { 0,2},
			new [] { 2,2},
			new [] { 2,0},
			new [] { 2,-2},
			new [] { 0,-2},
		};

		/// <summary>
		/// Adding len once handles negatives down to -len: GetIndex(-1, 8) is 7 and GetIndex(9, 8)
		/// is 1. Below -len the C# remainder stays negative.
		/// </summary>
		public static int GetIndex(int i, int len)
		{
			int j = i;
			if (j < 0)
			{
				j += len;
			}
			j = j % len;
			return j;
		}
		public static double Scale(double value, double min, double max, double minScale, double maxScale)
		{
			// Linear map from [min,max] to [minScale,maxScale], then clamped. Value 5 in [0,10]
			// mapped to [0,100] gives 50. A zero-width source range yields NaN or infinity and
			// falls back to minScale.
			double res = minScale + (value - min) / (max - min) * (maxScale - minScale);
			if (double.IsNaN(res) || double.IsInfinity(res))
			{
				return minScale;
			}
			if (res < minScale)
				return minScale;
			if (res > maxScale)
				return maxScale;
			return res;
		}
		public static double DbmsToPwr(double ampInDbm)
		{
			// dBm to watts: 30 dBm gives 1 W and 0 dBm gives 0.001 W.
			return Math.Pow(10.0, (ampInDbm - 30) / 10.0);
		}
		public static Envel GetEnvel(this PdChannel<IComplexPulse> source)
		{
			return GetEnvel(TransferMatrix.Convert(source, 256, 128, true), source, source.Number);
		}
		public static Envel GetEnvel(this IPdMatrix source)
		{
			var tm = TransferMatrix.Convert(source, source.Mx, source.My, !source.IsHf);
			// No envelope when conversion yields no matrix.
			if (tm == null) return null;
			return GetEnvel(tm, source, source.Channel);
		}
		private static void Blur(TransferMatrix tm)
		{
			var res = new uint[tm.Matrix.GetLength(0), tm.Matrix.GetLength(1)];
			var rx = tm.Matrix.GetLength(0);
			var ry = tm.Matrix.GetLength(1);

			for (int i = 0; i < rx; i++)
            {
				for (int j = 0; j < ry; j++)
                {
					// Zero cells stay zero. Only nonzero neighbours join the average, so an
					// isolated cell keeps its value.
					if (tm.Matrix[i, j] > 0)
                    {
						double val = tm.Matrix[i, j];
						int count = 1;
						for (int k = 0; k < directions.Length; k++)
						{
							// Neighbour coordinates are clamped to the border, so near an edge the
							// same cell can be counted more than once.
							var a = Math.Min(rx - 1, Math.Max(i + directions[k][0], 0));
							var b = Math.Min(ry - 1, Math.Max(j + directions[k][1], 0));
							if (tm.Matrix[a, b] > 0)
							{
								val += tm.Matrix[a, b];
								count++;
							}
						}
						res[i, j] = (uint)Math.Round(val / count);
					}
                }
            }
			// The averaged copy replaces the matrix in place; reading from the unchanged original
			// keeps results independent of scan order.
			tm.Matrix = res;
		}
		public static Envel GetEnvel(this TransferMatrix tans, object source, int channel)
		{
			// Always 128 bins, whatever the matrix width. Each first-index position maps to the
			// nearest bin through Scale, so several positions can share one bin.
			float[] rx = new float[128];
			int sx = tans.Matrix.GetLength(0);
			int sy = tans.Matrix.GetLength(1);
			var w = tans;
			if (tans.IsHf)
            {
				// High-frequency input is folded first, and its second-axis level is used as a
				// linear magnitude.
				w = tans.FoldToUnipolarFiltered(5);
				for (int i = 0; i < sx; i++)
				{
					for (int j = 0; j < sy; j++)
					{
						var amp = w.Matrix[i, j];
						if (amp <= 0) continue;
						double pwr = Scale(j, 0, sy - 1, w.Min, w.Max);
						int index = (int)Math.Round(Scale(i, 0, sx - 1, 0, rx.Length - 1));
						double weight = Math.Abs(pwr);

						weight = Math.Pow(weight, 1.5);

						rx[index] += (float)(weight * amp);
					}
				}
			}
			else
            {
				for (int i = 0; i < sx; i++)
				{
					for (int j = 0; j < sy; j++)
					{
						var amp = w.Matrix[i, j];
						if (amp <= 0) continue;
						// Otherwise the second-axis level is read as dBm and converted to power
						// before weighting, so stronger levels dominate a bin.
						double pwr = DbmsToPwr(Scale(j, 0, sy - 1, w.Min, w.Max));
						int index = (int)Math.Round(Scale(i, 0, sx - 1, 0, rx.Length - 1));
						double weight = pwr * 1e7;

                        weight = Math.Pow(weight, 1.5);

						rx[index] += (float)(weight * amp);
					}
				}
			}

			// Three-point moving average. The two end bins lack a neighbour on one side and are
			// copied unchanged.
			var avg = new float[rx.Length];
			avg[0] = rx[0];
			avg[avg.Length - 1] = rx[rx.Length - 1];
			for (int i = 1; i < rx.Length - 1; i++)
			{
				avg[i] = (rx[i - 1] + rx[i] + rx[i + 1]) / 3.0f;
			}

			// IsLinear and Prpd reflect the matrix actually binned, which is the folded one for
			// high-frequency input.
			return new Envel() { Channel = channel, IsLinear = w.IsHf, Source = source, Data = avg, Prpd = w };
		}
		private static IEnumerable<float> Range(float[] values, int from, int to)
		{
			for (int j = from; j < to; j++)
			{
				int k = GetIndex(j, values.Length);
				yield return values[k];
			}
		}
		public static List<int> FindPeaksInExtended(float[] values, int rangeOfPeaks)
		{
			// Scans a quarter of the length past each end and treats the array as circular. A peak
			// near an edge is thus judged against wrapped-around neighbours, and indices found
			// twice in the overlap are dropped.
			int addEnd = values.Length / 4;
			List<int> peaks = new List<int>();
			int hrp = rangeOfPeaks / 2;
			for (int b = -addEnd; b < values.Length + addEnd; b++)
			{
				int i = GetIndex(b, values.Length);
				double v = values[i];

				// Zero values are never peaks. On a plateau, every index equal to the window
				// maximum counts.
				if (v == 0) continue;
				var rg = Range(values, b - hrp, b + hrp + 1);
				if (rg.Count() == 0)
					continue;

				double mx = rg.Max();
				if (v != mx) continue;
				if (peaks.Contains(i)) continue;
				peaks.Add(i);
			}
			return peaks;
		}

		public static List<int> FindPeaks(float[] values, int rangeOfPeaks)
		{
			List<int> peaks = new List<int>();
			int hrp = rangeOfPeaks / 2;
			for (int b = 0; b < values.Length; b++)
			{
				double v = values[b];
				IEnumerable<float> rg = values;
				// The window starts hrp before b, clipped at 0, and always spans rangeOfPeaks
				// items. Near the start it shifts right instead of shrinking: with range 5, b=1
				// and b=2 both look at 0..4.
				if (b - hrp > 0) rg = rg.Skip(b - hrp);
				rg = rg.Take(rangeOfPeaks);

				if (rg.Count() == 0)
					continue;

				double mx = rg.Max();
				// Equal maxima all count, and unlike the ring version a zero can be a peak.
				if (v != mx) continue;
				peaks.Add(b);
			}
			return peaks;
		}
	
		public static List<int> FindPeaks(List<float> values, int rangeOfPeaks)
		{
			List<int> peaks = new List<int>();
			int hrp = rangeOfPeaks / 2;
			for (int b = 0; b < values.Count; b++)
			{
				double v = values[b];
				IEnumerable<float> rg = values;
				if (b - hrp > 0) rg = rg.Skip(b - hrp);
				rg = rg.Take(rangeOfPeaks);

				if (rg.Count() == 0)
					continue;

				double mx = rg.Max();
				if (v != mx) continue;
				peaks.Add(b);
			}
			return peaks;
		}

		public static float ComputeCoeff(float[] values1, float[] values2)
		{
			if (values1.Length != values2.Length)
				throw new ArgumentException("values must be the same length");

			float av = 0;
			float dis1 = 0;
			float dis2 = 0;
			float at1 = 0; float at2 = 0;
			for (var i = 0; i < values1.Length; i++)
			{ at1 += values1[i]; at2 += values2[i]; }
			at1 /= values1.Length; at2 /= values2.Length;
			for (var i = 0; i < values1.Length; i++)
			{
				var v1 = values1[i];
				var v2 = values2[i];
				av += (v1 - at1) * (v2 - at2);
				var v3 = values1[i] - at1;
				var v4 = values2[i] - at2;
				dis1 += v3 * v3;
				dis2 += v4 * v4;
			}

			// Pearson correlation: each array is centred on its mean, and the covariance sum is
			// divided by the root of the product of the variance sums. A constant array makes both
			// sums zero, so the result is NaN.
			return (float)(av / Math.Sqrt(dis1 * dis2));
		}
		public static List<T[]> AllCombs<T>(this IEnumerable<T> data)
		{
			T[] items = data.ToArray();
			var result = new List<T[]>();
			for (int i = 0; i < items.Length; i++)
			{
				for (int j = 0; j < items.Length; j++)
				{
					if (i == j) continue;

					// Skips a pair already stored in either order, compared with Equals; a,b,c
					// give [a,b],[a,c],[b,c]. Positions are distinct, but equal items still form
					// one pair.
					if (result.Any(c =>
					   (c[0].Equals(items[i]) && c[1].Equals(items[j])) ||
					   (c[1].Equals(items[i]) && c[0].Equals(items[j])))) continue;

					result.Add(new[] { items[i], items[j] });
				}
			 }

			return result;
		}
		public static List<EnvelPattern> FindCombs(this IEnumerable<float> items)
		{
			var result = new List<EnvelPattern>();
			foreach (var j in items)
			{
				foreach (var k in items)
				{
					// Unlike AllCombs, equal values are skipped, so duplicates never pair. A pair
					// is dropped when an existing pattern's Contains(j, k) reports it, and is
					// stored with A as the smaller value.
					if (j.Equals(k)) continue;

					if (result.Any(c => c.Contains(j, k))) continue;

					result.Add(new EnvelPattern() { A = Math.Min(j, k), B = Math.Max(j, k) });
				}
			}

			return result;
		}
	}
}
