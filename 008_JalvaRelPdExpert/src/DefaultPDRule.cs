/*
 * Decides whether a phase-resolved pulse pattern looks like partial discharge. Pulses come either
 * from a PDMatrix or from a domain's raw pulses, as phase, amplitude and count. They are filtered
 * by amplitude and binned into a 96 by 16 grid of phase columns and amplitude rows. For a
 * linear-scale source, the grid must hold two large clusters about 180 degrees apart that cover
 * most of the counts. The grid must then pass a kurtosis test on its column sums and get a
 * positive percentage from PDProcessor50100; the PDMatrix and PDDomain entry points turn any
 * exception into false.
 */
namespace JalvaRel.PdExpert
{
	using System;
	using System.Collections.Generic;
	using System.Linq;


	public static class DefaultPDRule
	{
		/// <summary>
		/// One weighted sample: Count is how many pulses share this phase in degrees and this
		/// amplitude; raw pulses use a count of 1.
		/// </summary>
		public struct Pulse
		{
			public Pulse(double phase, double amp, uint count = 1)
			{
				this.Phase = phase;
				this.Amp = amp;
				this.Count = count;
			}

			public double Amp { get; }

			public uint Count { get; }

			public double Phase { get; }
		}

		public sealed class ClusterInfo
		{
			public ClusterInfo(double phase, Cluster cluster)
			{
				this.Phase = phase;
				this.Cluster = cluster;
			}

			public double Phase { get; }

			public Cluster Cluster { get; }
		}

		public sealed class Cluster
		{
			private ClusterElement[] _items;

			public ClusterElement[] Items
			{
				get
				{
					return this._items;
				}
				set
				{
					this._items = value;
					// Sum is recomputed only for a non-empty array, so assigning null or an empty
					// array keeps the previous Sum.
					if(_items is null || _items.Length == 0)
						return;

					this.Sum = _items.Sum(i => i.Count);
				}
			}

			public double Sum { get; set; }

			/// <summary>
			/// Returns the count-weighted mean of the elements' columns, mapped from 0..mx-1 onto
			/// 0..360 degrees; for mx 96, column 19 gives 19/95*360 = 72. The map is not clamped,
			/// so unwrapped columns stored by TryGetNeighbour can give angles slightly below 0 or
			/// above 360.
			/// </summary>
			public double DeterminePhase(int mx)
			{
				if(this._items is null || _items.Length == 0)
					return 0;

				double sum = Sum;
				double result = 0;

				foreach (var element in _items)
					result += Scale(element.X, 0, mx - 1, 0, 360) * element.Count;
				
				return result / sum;
			}

			private static double Scale(double value, double min, double max, double minScale, double maxScale)
			{
				return minScale + (value - min) /
					   (max - min) * (maxScale - minScale);
			}
		}
		
		public sealed class ClusterElement
		{
			public double Count { get; set; }
			public int X { get; set; }
			public int Y { get; set; }
		}

		/// <summary>
		/// Grid size used by ProcessPulses and GetKurtosis: 96 phase columns by 16 amplitude rows.
		/// </summary>
		private const int D_MX = 96;
		private const int D_MY = 16;
		public static bool IsPartialDischarge(PDMatrix matrix)
		{
			try
			{
				if (matrix is null)
					return false;

				var sourceData = DefaultPDRule.FromMatrix(matrix);
				if (sourceData is null || sourceData.Count == 0)
					return false;

				// Try to reduce dencity of pulse counter
				return ProcessPulses(sourceData, matrix);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Reads the domain's matrix only when its ConversionType is Matrix, otherwise its
		/// individual pulses. addedShift is set to 0 first and is 0 on every return.
		/// </summary>
		public static bool IsPartialDischarge(PDDomain domain, out double addedShift)
		{
			addedShift = 0;
			try
			{
				List<Pulse> values = null;
				if (domain.Matrix != null && domain.Matrix.ConversionType == MatricConversionType.Matrix)
					values = FromMatrix(domain.Matrix);
				else
					values = FromPulses(domain);

				if (values is null || values.Count == 0)
					return false;

				return ProcessPulses(values, domain.Matrix);
			}
			catch
			{
				return false;
			}
		}

		private static bool ProcessPulses(List<Pulse> values, PDMatrix source)
		{
			return IsPartialDischarge(BuildMatrix(values, D_MX, D_MY), D_MX, D_MY, source);
		}

		/// <summary>
		/// Returns null for an empty list, when filtering removes every pulse, or when fewer than
		/// 100 counts remain. Phase 0..360 maps to columns 0..mx-1 and the filtered amplitude range
		/// maps to rows 0..my-1, truncated toward zero; with mx 96, a phase of 180 gives 47.5, so
		/// column 47.
		/// </summary>
		public static uint[,] BuildMatrix(List<Pulse> values, int mx = D_MX, int my = D_MY)
		{
			uint[,] src = new uint[mx, my];
			if (values.Count == 0)
				return null;
			
				int x, y;
				// 1. Filter
				Pulse[] vals = FilterPulses(values);
				if (vals.Length == 0)
					return null;

				// 2. Range
				double max = vals.Max(b => b.Amp);
				double min = vals.Min(b => b.Amp);
				
				// 3. Scale
				uint sum = 0;
				for (var i = 0; i < vals.Length; i++)
				{
					x = (int)System.Math.Abs(DefaultPDRule.Scale(vals[i].Phase, 0d, 360d, 0d, mx - 1));
					y = (int)System.Math.Abs(DefaultPDRule.Scale(vals[i].Amp, min, max, 0d, my - 1));

					src[x, y] += vals[i].Count;
					sum += vals[i].Count;
				}

				if (sum < 100)
					return null;
			
			return src;
		}

		/// <summary>
		/// Keeps pulses whose amplitude is strictly above half the count-weighted mean. Example:
		/// amplitude 2 with count 3 and amplitude 10 with count 1 give a mean of 16/4 = 4 and a cut
		/// of 2, so only the amplitude-10 pulse survives.
		/// </summary>
		private static Pulse[] FilterPulses(List<Pulse> values)
		{
			var mid = 0d;
			uint count = 0;
			foreach (var value in values)
			{
				mid += value.Amp * value.Count;
				count += value.Count;
			}

			const double th = 0.5;
			mid = mid / count * th;
			
			return values.Where(p => p.Amp > mid).ToArray();
		}

		/// <summary>
		/// Uses the same filtering and binning as BuildMatrix, but with a floor of 20 counts; below
		/// that floor, or on empty input, the result is 0.
		/// </summary>
		public static double GetKurtosis(PDMatrix source)
		{
			uint[,] src = new uint[D_MX, D_MY];
			
			int x, y;
			// 1. Filter
			var values = FromMatrix(source);
			if (values.Count == 0)
				return 0;

			Pulse[] vals = FilterPulses(values);
			if (vals.Length == 0)
				return 0;

			// 2. Range
			var max = vals.Max(b => b.Amp);
			var min = vals.Min(b => b.Amp);

			// 3. Scale
			uint sum = 0;
			for (var i = 0; i < vals.Length; i++)
			{
				x = (int)DefaultPDRule.Scale(vals[i].Phase, 0d, 360d, 0d, D_MX - 1);
				y = (int)DefaultPDRule.Scale(vals[i].Amp, min, max, 0d, D_MY - 1);

				src[x, y] += vals[i].Count;
				sum += vals[i].Count;
			}

			if (sum < 20)
				return 0;

			return DefaultPDRule.Kurtosis(src, D_MX, D_MY);
		}

		/// <summary>
		/// Applies its rules in order, and each one can reject: the cluster tests (for a
		/// linear-scale source only), then a kurtosis of at least 1.4, then PDProcessor50100 on the
		/// source's own matrix when present, otherwise on the built grid.
		/// </summary>
		public static bool IsPartialDischarge(uint[,] matrix, int mx, int my, PDMatrix source)
		{
			double phaseDiff;
			if (matrix is null)
				return false;

			if (source != null && source.ScaleType == PDMatrixScaleType.Linear)
			{
				var clusters = DefaultPDRule.GetClusters(matrix, mx, my);
				if(clusters is null || clusters.Length < 2)
					return false;

				for (var i = 1; i < clusters.Length; i++)
				{
					phaseDiff = System.Math.Abs(clusters[i - 1].Phase - clusters[i].Phase);
					// The two largest clusters must lie between 160 and 200 degrees apart in
					// phase.
					if(System.Math.Abs(180 - phaseDiff) > 20)
						return false;
				}

				double sumMatrix = 0, sumClusters = 0;

				for (var i = 0; i < mx; i++)
				{
					for (var j = 0; j < my; j++)
					{
						if(matrix[i, j] > 0D)
							sumMatrix += matrix[i, j];
					}
				}

				foreach (var items in clusters.SelectMany(f => f.Cluster.Items))
					sumClusters += items.Count;

				// The clusters must hold at least 60 percent of all counts in the grid.
				if (sumClusters / sumMatrix < 0.6)
					return false;
			}

			if (DefaultPDRule.Kurtosis(matrix, mx, my) < 1.4)
				return false;
			
			Data.PDProcessor50100.Result result;
			if (source != null && source.Matrix != null)
			{
				result = Data.PDProcessor50100.ProcessMatrix(source.Matrix, 50, 0.3);
			}
			else
			{
				result = Data.PDProcessor50100.ProcessMatrix(matrix, 50, 0.3);
			}

			if (result.Percent100 > 0 || result.Percent50 > 0)
				return true;

			return false;
		}

		/// <summary>
		/// Sums each column over all rows and returns mean(t^4) / mean(t^2)^2 of those sums. Equal
		/// columns give 1, while one non-empty column among 96 gives 96, so the 1.4 threshold
		/// rejects counts spread evenly over phase. Returns 0 for no columns or all zeros.
		/// </summary>
		public static double Kurtosis(uint[,] matrix, int mx, int my)
		{
			double CalculateKurtosis(double[] samples)
			{
				double sum = 0, sum2 = 0;
				int length = samples.GetLength(0);
				if (length == 0)
					return 0;

				for (var i = 0; i < length; i++)
				{
					var value = samples[i];
					sum2 += Math.Pow(value, 4);
					sum += Math.Pow(value, 2);
				}

				if (sum == 0)
					return 0;

				return sum2 / length / Math.Pow(sum / length, 2);
			}

			var t = new double[mx];

			for (var i = 0; i < mx; i++)
			{
				for (var j = 0; j < my; j++)
				{
					if (matrix[i, j] > 0D)
						t[i] += matrix[i, j];
				}
			}

			return CalculateKurtosis(t);
		}

		/// <summary>
		/// The 24 offsets of a 5 by 5 square around a cell, excluding the cell itself.
		/// </summary>
		private static readonly int[][] directions = GetDurections(-2, 2, -2, 2);

		/// <summary>
		/// Makes four passes, each seeding a region from the largest unused cell and growing it
		/// through GetArea. The first seed's count is the reference for the 5 percent cut in every
		/// pass. A seed with no fitting neighbours is marked used so that the next pass moves on.
		/// Returns the two clusters with the largest Sum, or null if fewer than two form.
		/// </summary>
		private static ClusterInfo[] GetClusters(uint[,] matrix, int mx, int my)
		{
			var used = new bool[mx, my];
			var foundClusters = new List<Cluster>();
			ClusterElement max = null;
			
			int max0 = -1;
			for (var i = 0; i < 4; i++)
			{
				max = GetMax(matrix, used, mx, my);
				if (max is null)
					continue;

				if (max0 < 0)
					max0 = (int)max.Count;
				var cls = new Cluster();
				cls.Items = GetArea(matrix, max, max0, used, mx, my).ToArray();
				if(cls.Items.Length == 0)
				{
					used[max.X, max.Y] = true;
					continue;
				}
				
				foundClusters.Add(cls);
			}

			if(foundClusters.Count < 2)
				return null;

			var clusters = foundClusters.Select(i => new ClusterInfo(i.DeterminePhase(mx), i))
				.OrderByDescending(i => i.Cluster.Sum).Select((s, i) => new { I = i, S = s})
				.Where(i => i.I < 2)
				.Select(i => i.S)
				.ToArray();

			if (clusters.Length < 2)
				return null;

			return clusters;
		}

		/// <summary>
		/// Turns each non-zero cell into one Pulse at that cell's phase and absolute amplitude,
		/// carrying the cell count rather than expanding it into separate pulses.
		/// </summary>
		public static List<Pulse> FromMatrix(PDMatrix matrix)
		{
			var sourceData = new List<Pulse>();
			{
				for (var x = 0; x < matrix.Mx; x++)
				{
					for (var y = 0; y < matrix.My; y++)
					{
						if(matrix.Matrix[x, y] == 0)
							continue;

						var pulse = new Pulse(PDMatrix.Scale(x, 0, matrix.Mx - 1, 0, 360),
							System.Math.Abs(PDMatrix.Scale(y, 0, matrix.My - 1, matrix.Min, matrix.Max)),
							matrix.Matrix[x, y]);
						sourceData.Add(pulse);
					}
				}
			}
			
			return sourceData;
		}

		/// <summary>
		/// HF devices use the absolute ActualAmplitude directly; other devices pass it through
		/// FromDbmsVolts first.
		/// </summary>
		private static List<Pulse> FromPulses(PDDomain domain)
		{
			double tmp;
			var sourceData = new List<Pulse>();
			if (domain.Owner.IsHF)
				foreach (var pulse in domain)
				{
					tmp = System.Math.Abs(pulse.ActualAmplitude);
					sourceData.Add(new Pulse(pulse.Phase, tmp));
				}
			else
				foreach (var pulse in domain)
				{
					tmp = System.Math.Abs(PdExpertExtensions.FromDbmsVolts(pulse.ActualAmplitude));
					sourceData.Add(new Pulse(pulse.Phase, tmp));
				}
			
			return sourceData;
		}

		/// <summary>
		/// Depth-first flood fill: each neighbour that passes MatrixItemFits is yielded and then
		/// expanded in turn. Neighbours are marked used inside TryGetNeighbour before the fit test,
		/// so cells below the cut are also consumed and are not visited in later passes.
		/// </summary>
		private static IEnumerable<ClusterElement> GetArea(uint[,] matrix, ClusterElement center, int max, bool[,] used, int mx, int my)
		{
			var surround = DefaultPDRule.GetSurround(matrix, center.X, center.Y, mx, my, used).Where(s => DefaultPDRule.MatrixItemFits(max, s));
			foreach (var next in surround)
			{
				yield return next;
				// get neighbours
				foreach (var n in DefaultPDRule.GetArea(matrix, next, max, used, mx, my))
					yield return n;
			}
		}

		private static int[][] GetDurections(int xMin, int xMax, int yMin, int yMax)
		{
			var list = new List<int[]>();
			for (var x = xMin; x <= xMax; x++)
			{
				for (var y = yMin; y <= yMax; y++)
				{
					if(x == 0 && y == 0)
						continue;
					list.Add(new [] {x, y});
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Scans columns then rows and keeps a cell only when it is strictly larger than the best
		/// so far, so ties go to the first cell found and zero cells are never chosen.
		/// </summary>
		private static ClusterElement GetMax(uint[,] matrix, bool[,] used, int mx, int my)
		{
			bool found = false;
			var item = new ClusterElement();
			
			int max = 0;
			for (var i = 0; i < mx; i++)
			{
				for (var j = 0; j < my; j++)
				{
					if (used[i, j] || matrix[i, j] <= max)
						continue;

					found = true;
					item.Count = matrix[i, j];
					item.X = i;
					item.Y = j;
					max = (int)item.Count;
				}
			}

			if (!found)
				return null;
			
			return item;
		}

		private static IEnumerable<ClusterElement> GetSurround(uint[,] matrix, int x, int y, int mx, int my, bool[,] used)
		{
			var len = directions.Length;
			for (var i = 0; i < len; i++)
			{
				ClusterElement item;
				if(TryGetNeighbour(matrix, x + directions[i][0], y + directions[i][1], mx, my, out item, used))
					yield return item;
			}
		}

		/// <summary>
		/// Accepts non-zero cells holding at least 5 percent of the reference maximum; with a
		/// maximum of 200, the cut is 10.
		/// </summary>
		private static bool MatrixItemFits(int max, ClusterElement next)
		{
			if(next.Count <= 0) return false;
			if(next.Count < max * 0.05) return false; // cut 95%
			return true;
		}

		/// <summary>
		/// Scales value into range [minScale, maxScale].
		/// </summary>
		private static double Scale(double value, double min, double max, double minScale, double maxScale)
		{
			// Clamps the result to the target range and returns minScale for NaN or infinity. When
			// all amplitudes are equal, max minus min is 0, so every pulse falls into row 0.
			double rVal = minScale + (value - min) / (max - min) * (maxScale - minScale);
			if(double.IsNaN(rVal) || double.IsInfinity(rVal)) return minScale;
			if(rVal < minScale) return minScale;
			if(rVal > maxScale) return maxScale;

			return rVal;
		}

		/// <summary>
		/// Wraps each coordinate once around both the phase and amplitude axes, so the fill
		/// continues across grid edges. The element keeps the unwrapped coordinates, while Count
		/// and the used flag refer to the wrapped cell.
		/// </summary>
		private static bool TryGetNeighbour(uint[,] matrix, int x, int y, int mx, int my, out ClusterElement item, bool[,] used)
		{
			int _x = x;
			int _y = y;

			item = null;
			if (x < 0)
				x += mx;
			if (y < 0)
				y += my;

			if (x >= mx)
				x -= mx;
			if (y >= my)
				y -= my;

			if (x < 0 || y < 0 || x > mx - 1 || y > my - 1)
				return false;

			if (used[x, y])
				return false;

			used[x, y] = true;
			item = new ClusterElement() {X = _x, Y = _y, Count = matrix[x, y]};
			return true;
		}
	}
}
