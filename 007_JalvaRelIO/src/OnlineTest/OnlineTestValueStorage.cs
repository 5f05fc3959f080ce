using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JalvaRel.IO.OnlineTest
{
	/// <summary>
	/// Trends of the values the online-test devices poll, one per value id (3, 4, 5, ... as the
	/// devices append them), shared by the poll threads. A package is the set of values that were
	/// current at one time: an int count, then per value its int id and double value.
	/// </summary>
	public class OnlineTestValueStorage
	{
		private readonly object _lock = new object();
		private readonly Dictionary<int, List<KeyValuePair<DateTime, double>>> _trends = new Dictionary<int, List<KeyValuePair<DateTime, double>>>();

		public void Append(double value, DateTime time, int id)
		{
			lock (_lock)
			{
				if (!_trends.TryGetValue(id, out var trend))
				{
					trend = new List<KeyValuePair<DateTime, double>>();
					_trends.Add(id, trend);
				}

				trend.Add(new KeyValuePair<DateTime, double>(time, value));
			}
		}

		/// <summary>
		/// Packs, per id, the last value taken at or before time and no more than maxAgeSec
		/// seconds earlier; null when no value is that recent.
		/// </summary>
		public byte[] Pack(DateTime time, double maxAgeSec)
		{
			var values = new List<KeyValuePair<int, double>>();
			lock (_lock)
			{
				foreach (var trend in _trends)
				{
					var last = trend.Value.LastOrDefault(v => v.Key <= time);
					if (last.Key != default(DateTime) && (time - last.Key).TotalSeconds <= maxAgeSec)
						values.Add(new KeyValuePair<int, double>(trend.Key, last.Value));
				}
			}

			if (values.Count == 0) return null;

			using (var stream = new MemoryStream())
			using (var writer = new BinaryWriter(stream))
			{
				writer.Write(values.Count);
				foreach (var v in values)
				{
					writer.Write(v.Key);
					writer.Write(v.Value);
				}
				writer.Flush();
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Appends the values of a package made by Pack at the given time.
		/// </summary>
		public void AppendPackage(DateTime time, byte[] package)
		{
			using (var reader = new BinaryReader(new MemoryStream(package)))
			{
				var count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					var id = reader.ReadInt32();
					Append(reader.ReadDouble(), time, id);
				}
			}
		}

		/// <summary>
		/// Drops values more than spanSec seconds older than the newest value of their trend.
		/// </summary>
		public void Cleanup(double spanSec)
		{
			lock (_lock)
			{
				foreach (var trend in _trends.Values)
				{
					if (trend.Count == 0) continue;
					var from = trend[trend.Count - 1].Key.AddSeconds(-spanSec);
					trend.RemoveAll(v => v.Key < from);
				}
			}
		}
	}
}
