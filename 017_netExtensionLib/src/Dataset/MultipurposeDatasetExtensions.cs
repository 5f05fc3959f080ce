/*
 * Reads typed views out of a MultipurposeDataset channel: a two-dimensional PRPD matrix built from
 * several named parameters, and a threshold collection stored as the byte array parameter "t1".
 * GetThresholds and UpdateThresholds both default to channel ushort.MaxValue, so they meet on the
 * same channel unless a caller passes another.
 */
using System;
using System.Linq;

namespace netExtensionLib.Dataset
{
	public static class MultipurposeDatasetExtensions
	{
		/// <summary>
		/// Returns null when the channel, any of pmi, pma, ppr or par, or the pd array is missing;
		/// amplitude, frequency and duration fall back to NaN instead.
		/// </summary>
		public static MultipurposeDatasetPrpd GetPrpd(this MultipurposeDataset dataset, ushort channel)
		{
			if (dataset.Channels.TryGetValue(channel, out var channelData))
			{
				var pmi = dataset.GetDouble(channel, "pmi");
				var pma = dataset.GetDouble(channel, "pma");
				var mx = dataset.GetLong(channel, "ppr");
				var my = dataset.GetLong(channel, "par");
				if (mx.HasValue && my.HasValue && pmi.HasValue && pma.HasValue)
				{
					if (channelData.Parameters.TryGetValue("pd", out var data))
					{
						var result = new MultipurposeDatasetPrpd {Data = new ushort[mx.Value, my.Value], Min = pmi.Value, Max = pma.Value, Mx = (int)mx.Value, My = (int)my.Value};
						result.Amplitude = dataset.GetDouble(channel, "pa") ?? double.NaN;
						result.Frequency = dataset.GetDouble(channel, "pfr") ?? double.NaN;
						result.Duration = dataset.GetDouble(channel, "pdr") ?? double.NaN;
						result.Channel = channel;
						// Two bytes per cell means raw ushort data, copied row by row in machine
						// byte order; one byte per cell is widened cell by cell. For example,
						// ppr=4 and par=3 accept 24 or 12 bytes, and any other length leaves the
						// matrix all zeros.
						if (data.Data.Length == mx.Value * my.Value * 2)
						{
							Buffer.BlockCopy(data.Data, 0, result.Data, 0, data.Data.Length);
						}
						else if (data.Data.Length == mx.Value * my.Value)
						{
							var bytes = new byte[mx.Value, my.Value];
							Buffer.BlockCopy(data.Data, 0, bytes, 0, bytes.Length);
							for (int i = 0; i < mx; i++)
							{
								for (int j = 0; j < my; j++)
								{
									result.Data[i, j] = bytes[i, j];
								}
							}
						}

						return result;
					}
				}
			}

			return null;
		}

		public static MultipurposeDatasetThreholdCollection GetThresholds(this MultipurposeDataset dataset, ushort channelIndex = ushort.MaxValue)
		{
			if (dataset.Channels.TryGetValue(channelIndex, out var channelData))
			{
				if (channelData.Parameters.TryGetValue("t1", out var parameter))
				{
					return MultipurposeDatasetThreholdCollection.Read(parameter.Data);
				}
					
			}

			return null;
		}
		
		
		/// <summary>
		/// Returns true when the stored bytes differ or the parameter was just added, and false
		/// when identical bytes were already there; the data is replaced either way.
		/// </summary>
		public static bool UpdateThresholds(this MultipurposeDataset dataset, MultipurposeDatasetThreholdCollection thresholds, ushort channelIndex = ushort.MaxValue)
		{
			var channelData = dataset.GetOrCreate(channelIndex);
			var data = thresholds.ToByteArray();
			if (channelData.Parameters.TryGetValue("t1", out var parameter))
			{
				var result = !parameter.Data.SequenceEqual(data);
				parameter.Data = data;
				return result;
			}
			else
			{
				channelData.AddByteArray("t1", data);
				return true;
			}
		}
	}
}
