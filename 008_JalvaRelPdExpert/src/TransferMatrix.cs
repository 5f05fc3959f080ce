using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data;

namespace JalvaRel.PdExpert
{
	/// <summary>
	/// A PRPD matrix handed between the expert and the classifiers: Matrix[phase, amplitude] of
	/// pulse counts, columns spanning 0..360 degrees, rows spanning Min..Max (volts for HF, dBm
	/// otherwise), with the device matrix it came from.
	/// </summary>
	public class TransferMatrix
	{
		public uint[,] Matrix { get; set; }

		public double Min { get; set; }

		public double Max { get; set; }

		public bool IsHf { get; set; }

		/// <summary>
		/// Measurement length in seconds.
		/// </summary>
		public double Duration { get; set; }

		/// <summary>
		/// Noise level the pulses were filtered at, NaN when none was applied.
		/// </summary>
		public double FilterLevel { get; set; } = double.NaN;

		public IPdMatrix Source { get; set; }

		public TransferMatrix Parent { get; set; }

		public bool IsPartialPattern { get; set; }

		public List<PdPhaseRange> FoundPattern { get; private set; } = new List<PdPhaseRange>();

		public uint GetCount()
		{
			uint sum = 0;
			if (Matrix != null)
				foreach (var c in Matrix)
					sum += c;
			return sum;
		}

		public bool CanProcess() => Matrix != null && Source != null && GetCount() > 0;

		/// <summary>
		/// Rescales a device matrix onto mx × my cells. With useFilters the user noise level of
		/// the matrix drops the cells below it (by magnitude for HF, whose amplitude has a sign).
		/// </summary>
		public static TransferMatrix Convert(IPdMatrix source, int mx, int my, bool useFilters)
		{
			if (source == null || source.Mx <= 0 || source.My <= 0 || mx <= 0 || my <= 0)
				return null;

			var result = new TransferMatrix
			{
				Matrix = new uint[mx, my],
				Min = source.MinAmp,
				Max = source.MaxAmp,
				IsHf = source.IsHf,
				Duration = source.MeasurementLenght,
				Source = source
			};
			var noise = useFilters ? source.NoiseLevelUser : null;
			if (noise.HasValue)
				result.FilterLevel = noise.Value;

			foreach (var item in source.Items)
			{
				if (item.Count <= 0)
					continue;
				var amp = PDMatrix.Scale(item.Y, 0, source.My - 1, source.MinAmp, source.MaxAmp);
				if (noise.HasValue && (source.IsHf ? Math.Abs(amp) : amp) < noise.Value)
					continue;
				var x = (int)Math.Round(PDMatrix.Scale(item.X, 0, source.Mx - 1, 0, mx - 1));
				var y = (int)Math.Round(PDMatrix.Scale(item.Y, 0, source.My - 1, 0, my - 1));
				result.Matrix[x, y] += (uint)item.Count;
			}

			return result;
		}

		/// <summary>
		/// Builds the matrix from a channel's pulses (phase 0..360 by amplitude between the least
		/// and greatest pulse). With useFilters the device filters choose the pulses, otherwise
		/// every pulse but the void ones is taken. Source is a device matrix made from the same cells.
		/// </summary>
		public static TransferMatrix Convert(PdChannel<IComplexPulse> channel, int mx, int my, bool useFilters)
		{
			if (channel == null || mx <= 0 || my <= 0)
				return null;

			var pulses = useFilters ? channel.UseDedviceFilters() : channel.Where(p => p.FilterState != FilterState.Void).ToArray();
			var min = pulses.Length > 0 ? pulses.Min(p => p.ActualAmplitude) : 0d;
			var max = pulses.Length > 0 ? pulses.Max(p => p.ActualAmplitude) : 0d;

			var source = new DevicePdMatrix(channel.Owner?.Matrix)
			{
				Channel = channel.Number,
				IsEnabled = channel.IsEnabled,
				Mx = mx,
				My = my,
				MinAmp = min,
				MaxAmp = max,
				IsHf = channel.IsHF,
				MeasurementType = channel.MeasurementType,
				MeasurementLenght = channel.MeasureLength,
				RatedVoltage = channel.RatedVoltage,
				Sens = channel.Sens,
				Freq = channel.Owner?.Matrix?.Frequency ?? 0d,
				ChannelPhase = channel.ChannelPhase,
				NoiseLevelUser = channel.NoiseLevelUser,
				Class = channel.Class,
				ActualPulseCount = channel.ActualPulseCount
			};

			var result = new TransferMatrix
			{
				Matrix = new uint[mx, my],
				Min = min,
				Max = max,
				IsHf = channel.IsHF,
				Duration = channel.MeasureLength,
				Source = source
			};

			foreach (var p in pulses)
			{
				var x = (int)Math.Round(PDMatrix.Scale(p.Phase, 0, 360, 0, mx - 1));
				var y = (int)Math.Round(PDMatrix.Scale(p.ActualAmplitude, min, max, 0, my - 1));
				result.Matrix[x, y]++;
			}

			for (var x = 0; x < mx; x++)
				for (var y = 0; y < my; y++)
					if (result.Matrix[x, y] > 0)
						source.Items.Add(new DevicePdMatrixItem { X = x, Y = y, Count = (int)result.Matrix[x, y] });

			return result;
		}

		public static TransferMatrix ToUnipolar(TransferMatrix source) => source?.FoldToUnipolar(true, false);

		/// <summary>
		/// A copy of src's description around the given cells; Parent and the found pattern
		/// start empty.
		/// </summary>
		public TransferMatrix Clone(TransferMatrix src, uint[,] matrix)
		{
			return new TransferMatrix
			{
				Matrix = matrix,
				Min = src.Min,
				Max = src.Max,
				IsHf = src.IsHf,
				Duration = src.Duration,
				FilterLevel = src.FilterLevel,
				Source = src.Source
			};
		}

		/// <summary>
		/// A deep copy of the cells, the parent link and the partial flag; copyPattern carries
		/// the found pattern over too.
		/// </summary>
		public TransferMatrix FullClone(bool copyPattern)
		{
			var result = Clone(this, Matrix == null ? null : (uint[,])Matrix.Clone());
			result.Parent = Parent;
			result.IsPartialPattern = IsPartialPattern;
			if (copyPattern)
				result.FoundPattern.AddRange(FoundPattern);
			return result;
		}

		/// <summary>
		/// Folds the amplitude onto 0..max(|Min|,|Max|) keeping the phase columns. With absolute
		/// the negative pulses join the positive ones by magnitude, otherwise they are dropped;
		/// filtered clears the cells under 5 percent of the fullest one.
		/// </summary>
		public TransferMatrix FoldToUnipolar(bool absolute, bool filtered) => Fold(absolute, filtered ? 5 : 0);

		/// <summary>
		/// Folds by magnitude and clears the cells under percent of the fullest one.
		/// </summary>
		public TransferMatrix FoldToUnipolarFiltered(int percent) => Fold(true, percent);

		private TransferMatrix Fold(bool absolute, int percent)
		{
			var mx = Matrix.GetLength(0);
			var my = Matrix.GetLength(1);
			var data = new uint[mx, my];
			var result = Clone(this, data);
			result.Parent = Parent;
			result.Min = 0;
			result.Max = Math.Max(Math.Abs(Min), Math.Abs(Max));

			uint peak = 0;
			foreach (var c in Matrix)
				peak = Math.Max(peak, c);
			var threshold = peak * percent / 100.0;

			for (var x = 0; x < mx; x++)
				for (var y = 0; y < my; y++)
				{
					var count = Matrix[x, y];
					if (count == 0 || count < threshold)
						continue;
					var amp = PDMatrix.Scale(y, 0, my - 1, Min, Max);
					if (amp < 0 && !absolute)
						continue;
					var yn = (int)Math.Round(PDMatrix.Scale(Math.Abs(amp), result.Min, result.Max, 0, my - 1));
					data[x, yn] += count;
				}

			return result;
		}

		/// <summary>
		/// Splits the period into its two halves: each keeps the columns of one half-period in
		/// place and the other half empty. As partial patterns they point back at this matrix.
		/// Empty halves are left out.
		/// </summary>
		public IEnumerable<TransferMatrix> SplitIntoHalf(bool asPartialPattern)
		{
			var mx = Matrix.GetLength(0);
			var my = Matrix.GetLength(1);
			var half = mx / 2;
			var result = new List<TransferMatrix>();

			foreach (var range in new[] { new[] { 0, half }, new[] { half, mx } })
			{
				var data = new uint[mx, my];
				for (var x = range[0]; x < range[1]; x++)
					for (var y = 0; y < my; y++)
						data[x, y] = Matrix[x, y];

				var part = Clone(this, data);
				if (part.GetCount() == 0)
					continue;
				if (asPartialPattern)
				{
					part.IsPartialPattern = true;
					part.Parent = this;
				}
				result.Add(part);
			}

			return result;
		}
	}
}
