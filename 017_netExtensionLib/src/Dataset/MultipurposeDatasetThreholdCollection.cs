/*
 * Keeps a list of thresholds and converts it to and from a byte stream of back-to-back fixed-size
 * threshold records; Tag is a caller-owned object not included in the bytes.
 */
using System.Collections.Generic;
using System.IO;

namespace netExtensionLib.Dataset
{
	public class MultipurposeDatasetThreholdCollection
	{
		public List<MultipurposeDatasetThrehold> Thresholds { get; set; } = new List<MultipurposeDatasetThrehold>();

		public object Tag { get; set; }

		public byte[] ToByteArray()
		{
			using (var stream = new MemoryStream())
			{
				foreach (var threhold in Thresholds)
				{
					threhold.Write(stream);
				}
				return stream.ToArray();
			}
		}
		
		public void Write(Stream stream)
		{
			foreach (var threhold in Thresholds)
			{
				threhold.Write(stream);
			}
		}

		public static MultipurposeDatasetThreholdCollection Read(byte[] data)
		{
			using (var stream = new MemoryStream(data))
			{
				return Read(stream);
			}
		}
		
		/// <summary>
		/// Stops at the end of the stream or at a tail too short for a record. Disabled thresholds
		/// are still consumed but not added, so writing the result back drops them.
		/// </summary>
		public static MultipurposeDatasetThreholdCollection Read(Stream stream)
		{
			var collection = new MultipurposeDatasetThreholdCollection();
			while (stream.Position < stream.Length)
			{
				var threhold = MultipurposeDatasetThrehold.Read(stream);
				if (threhold == null)
					break;
				if (threhold.IsEnabled)
					collection.Thresholds.Add(threhold);
			}

			return collection;
		}
	}
}
