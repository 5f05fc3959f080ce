/*
 * Parses one waveform record from a stream, made of a fixed-size binary header followed by samples
 * that are scaled into doubles. WaveformDataCollection groups parsed waveforms under a timestamp.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using JalvaRel.Data;

namespace JalvaRel.Wdm
{
	public class WaveformData
	{
		public static WaveformData Parse(Stream stream)
		{
			// The header size is the marshalled size of the header struct, and a stream with fewer
			// bytes left than that yields null.
			if ((stream.Length - stream.Position) < HeaderSize)
				return null;
			var data = new WaveformData();

			var bytes = new byte[HeaderSize];
			stream.Read(bytes, 0, bytes.Length);

			data.Header = bytes.Deserialize<WFTK_Waveform_Header>();

			var sampleCount = (long)data.Header.SampleCount;
			if (sampleCount < 0 || sampleCount > int.MaxValue)
				return null;

			// Float samples take 4 bytes and other types take 2. For example, 1000 float samples
			// need 4000 bytes after the header, or null is returned.
			var bytesCount = ((data.Header.SampleType == WFTK_Waveform_SampleType.WFTK_Waveform_SampleType_float)
				? 4L : 2L) * sampleCount;
			
			if ((stream.Length - stream.Position) < bytesCount)
				return null;

			bytes = new byte[bytesCount];
			stream.Read(bytes, 0, bytes.Length);

			data.Samples = new double[(int)data.Header.SampleCount];
			switch (data.Header.SampleType)
			{
				case WFTK_Waveform_SampleType.WFTK_Waveform_SampleType_int16_t:
					var shorts = new short[(int)data.Header.SampleCount];
					Buffer.BlockCopy(bytes, 0, shorts, 0, bytes.Length);
					for (int i = 0; i < shorts.Length; i++)
					{
						// Each raw sample is multiplied by AmplitudeFactor, so a raw 200 with a
						// factor of 0.5 becomes 100.0.
						data.Samples[i] = shorts[i] * data.Header.AmplitudeFactor;
					}
					break;
				case WFTK_Waveform_SampleType.WFTK_Waveform_SampleType_float:
					var floats = new float[(int)data.Header.SampleCount];
					Buffer.BlockCopy(bytes, 0, floats, 0, bytes.Length);
					for (int i = 0; i < floats.Length; i++)
					{
						data.Samples[i] = floats[i] * data.Header.AmplitudeFactor;
					}
					break;
			}
			return data;
		}

		private static readonly int HeaderSize = Marshal.SizeOf(typeof(WFTK_Waveform_Header));

		public WFTK_Waveform_Header Header { get; private set; }
		public double[] Samples { get; private set; }
		public string Title { get; set; }
	}

	public class WaveformDataCollection
	{
		public DateTime Time { get; set; }
		
		public List<WaveformData> Items { get; } = new List<WaveformData>();
	}
}
