/*
 * Builds byte images of a measurement file from pulse data of one device channel. Each public
 * converter fills a header and one or more typed pattern records through DatFileUtils, writes each
 * record's payload right after it, and closes with an END record. It then patches the total length
 * into the first four bytes and a CRC32 into the last four. ConvertAC writes feature, phase-cloud,
 * fly-time and downsampled waveform patterns. ConvertPRPD writes a phase histogram, a per-period
 * pattern and, when the device has one, a zlib-compressed sync waveform. ConvertEmpty writes only
 * header and END, and Scale maps values and indices between ranges for all binning.
 */
using JalvaRel.Data;
using JalvaRel.Data.CommonDataModel;
using Ionic.Zlib;
using TORROZO.Conversion.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TORROZO.Conversion
{
	/// <summary>
	/// Stateless: every method works only on its arguments plus the read-only NOFREQ, so calls can
	/// be made in any order.
	/// </summary>
	public static class DatFileConverter
	{
		/// <summary>
		/// NaN, written as the lower and higher frequency of the patterns built here.
		/// </summary>
		private static readonly float NOFREQ = float.NaN;

		/// <summary>
		/// Maps value linearly from [min, max] onto [minScale, maxScale] and clamps the result into
		/// that range; for example Scale(90, 0, 360, 0, 255) gives 63.75. When min equals max the
		/// division yields NaN or infinity and minScale is returned, so a one-element index range
		/// maps to the start of the target range.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static double Scale(double value, double min, double max, double minScale, double maxScale)
		{
			double val = minScale + ((value - min) / (max - min) * (maxScale - minScale));
			if (double.IsNaN(val) || double.IsInfinity(val))
				return minScale;
			if (val < minScale)
				return minScale;
			if (val > maxScale)
				return maxScale;
			return val;
		}

		/// <summary>
		/// Returns which period a pulse falls in, as a fractional count: its arrival time divided
		/// by 1000 and then by the period length, clamped to [0, periodCount]. For example an
		/// arrival time of 45 with period length 0.02 gives 0.045 / 0.02 = 2.25, which the caller
		/// truncates to row 2. The upper clamp is periodCount itself, one past the last whole
		/// period, so a late pulse comes back as periodCount.
		/// </summary>
		private static double GetPeriod(IComplexPulse complexPulse, int periodCount, double periodLenght)
		{
			var phase = (complexPulse.ActualTimeOfArrival / 1000.0) / periodLenght;
			if (phase < 0)
				phase = 0d;
			else
				if (phase >= periodCount)
					phase = periodCount;
			return phase;
		}

		/// <summary>
		/// Produces a file with four patterns for one channel: a feature record holding peak, RMS,
		/// f1 and f2, a phase cloud of (phase, amplitude) pairs, a fly-time cloud expanded from
		/// FlyTimeMatrix counts, and the waveform of the acDEvice channel with the same number,
		/// keeping every downsample-th point. Peak, RMS, f1, f2 and pulse amplitudes are multiplied
		/// by 1000 as they are stored under the mV unit, and the same pdexpert probabilities are
		/// copied into each pattern.
		/// </summary>
		public static byte[] ConvertAC(IPdDevice<IComplexPulse> data,
									   PdChannel<IComplexPulse> channel,
									   AcousticDevice acDEvice,
									   UserCodeICU sys,
									   LogicalNode ln,
									   DateTime time,
									   Dictionary<PDType, byte> pdexpert,
									   float peak,
									   float rms,
									   float f1,
									   float f2,
									   Weather weather = Weather.Default,
									   byte hum = 50,
									   float tem = 25,
									   int downsample = 4)
		{
			// The same header fields ConvertPRPD fills; frequency is the reciprocal of the device
			// period, e.g. a period of 0.02 gives 50.
			var header = DatFileUtils.Create<DatfileHeader>();
			header.deviceFirmwareVersion = DatFileUtils.Get4DigitVersion(sys.DeviceFirmwareVersion);
			header.deviceManufacturer = DatFileUtils.ToUnicode(sys.DeviceManufacturer, 32);
			header.deviceModel = DatFileUtils.ToUnicode(sys.DeviceModel, 32);
			header.deviceSerialNo = DatFileUtils.ToUnicode(sys.DeviceSerialNo, 32);
			header.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
			header.frequency = FloatMarshal.ToBytes((float)(1.0 / data.Period));
			header.humidity = hum;
			header.temperature = FloatMarshal.ToBytes(tem);
			// Must match the four pattern records written at the end of this method.
			header.patternCount = 4;
			header.standardVersion = DatFileUtils.Get4DigitVersion(sys.StandardVersion);
			header.substationCode = DatFileUtils.ToASCIIBytes(sys.SubstationCode, 32);
			header.substationName = DatFileUtils.ToUnicode(sys.SubstationName, 128);
			header.weather = (byte)weather;
            // Reserved bytes are filled with 255 in every record built here.
            DatFileUtils.Fill(header.reserved, 255);

            var acFeaturePattern = DatFileUtils.Create<ACFeaturePattern>();
            acFeaturePattern.amplitudeUnit = (byte)AmplitudeUnit.mV;
            acFeaturePattern.bandwidth = 255;
            acFeaturePattern.channel = (short)channel.Number;
            acFeaturePattern.HVEquipmentCode = DatFileUtils.ToASCIIBytes(ln.HVEquipmentCode, acFeaturePattern.HVEquipmentCode.Length);
            acFeaturePattern.HVEquipmentName = DatFileUtils.ToUnicode(ln.HVEquipmentName, acFeaturePattern.HVEquipmentName.Length);
            acFeaturePattern.testPositionCode = DatFileUtils.ToASCIIBytes(ln.TestPositionCode, 32);
            acFeaturePattern.testPositionName = DatFileUtils.ToUnicode(ln.TestPositionName, 128);
            acFeaturePattern.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            acFeaturePattern.frequency = FloatMarshal.ToBytes((float)(1.0 / data.Period));
            acFeaturePattern.patternType = (byte)PatternType.AC_Feature;
            acFeaturePattern.dataType = (byte)DataType.FLOAT32;
            acFeaturePattern.maxLimit = FloatMarshal.ToBytes(5000.0f);
            acFeaturePattern.minLimit = FloatMarshal.ToBytes(-5000.0f);
            acFeaturePattern.signalSource = (byte)SignalSource.equipment;
            acFeaturePattern.n = 4;
            acFeaturePattern.sensorType = 255;
            // dataLength is the bare record size because nothing is written after the feature
            // record.
            acFeaturePattern.dataLength = Marshal.SizeOf<ACFeaturePattern>();
            acFeaturePattern.signalPeak = FloatMarshal.ToBytes(peak * 1000.0f);
            acFeaturePattern.signalRMS = FloatMarshal.ToBytes(rms * 1000.0f);
            acFeaturePattern.signalF1 = FloatMarshal.ToBytes(f1 * 1000.0f);
            acFeaturePattern.signalF2 = FloatMarshal.ToBytes(f2 * 1000.0f);
            DatFileUtils.Fill(acFeaturePattern.reserved, 255);
            acFeaturePattern.lowerFrequency = FloatMarshal.ToBytes(NOFREQ);
            acFeaturePattern.higherFrequency = FloatMarshal.ToBytes(NOFREQ);

            // Each PDType key is used as a byte index into PDTypeProbability, so a key at or
            // beyond the array length throws IndexOutOfRangeException. Probabilities are filled
            // before CheckPrpb so that it sees the final values.
            if (pdexpert != null)
            {
                foreach (var item in pdexpert)
                {
                    acFeaturePattern.PDTypeProbability[(byte)item.Key] = item.Value;
                }
            }

            DatFileUtils.CheckPrpb(acFeaturePattern.PDTypeProbability);

            var acPhasePattern = DatFileUtils.Create<ACPhasePattern>();
            acPhasePattern.amplitudeUnit = (byte)AmplitudeUnit.mV;
            acPhasePattern.channel = (short)channel.Number;
            acPhasePattern.HVEquipmentCode = DatFileUtils.ToASCIIBytes(ln.HVEquipmentCode, acPhasePattern.HVEquipmentCode.Length);
            acPhasePattern.HVEquipmentName = DatFileUtils.ToUnicode(ln.HVEquipmentName, acPhasePattern.HVEquipmentName.Length);
            acPhasePattern.testPositionCode = DatFileUtils.ToASCIIBytes(ln.TestPositionCode, 32);
            acPhasePattern.testPositionName = DatFileUtils.ToUnicode(ln.TestPositionName, 128);
            acPhasePattern.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            acPhasePattern.patternType = (byte)PatternType.AC_Phase;
            acPhasePattern.dataType = (byte)DataType.FLOAT32;
            acPhasePattern.maxLimit = FloatMarshal.ToBytes(5000.0f);
            acPhasePattern.minLimit = FloatMarshal.ToBytes(-5000.0f);
            acPhasePattern.signalSource = (byte)SignalSource.equipment;
            // n is the channel's pulse count; each pulse later contributes two float32 values, 8
            // bytes, to the cloud, which gives the 2 * n * 4 payload added to the record size.
            acPhasePattern.n = channel.Count;
            acPhasePattern.sensorType = 255;
            acPhasePattern.dataLength = Marshal.SizeOf<ACPhasePattern>() + (2 * acPhasePattern.n * 4);
            DatFileUtils.Fill(acPhasePattern.reserved, 255);

            if (pdexpert != null)
            {
                foreach (var item in pdexpert)
                {
                    acPhasePattern.PDTypeProbability[(byte)item.Key] = item.Value;
                }
            }

            DatFileUtils.CheckPrpb(acPhasePattern.PDTypeProbability);

            // Cloud payload written right after acPhasePattern: for each pulse its phase, then its
            // amplitude times 1000, each as a 4-byte float in the machine's byte order. The
            // amplitude is cast to float before the multiply.
            var cloud = new byte[0];
            using (var ms = new MemoryStream())
            {
                foreach (var p in channel)
                {
                    ms.Write(BitConverter.GetBytes((float)p.Phase), 0, 4);
                    ms.Write(BitConverter.GetBytes((float)p.ActualAmplitude * 1000.0f), 0, 4);
                }
                cloud = ms.ToArray();
            }

            // Only Matrix, MinX, MaxX, MinY and MaxY of this object are read below, after Append
            // has been given the channel.
            var flyTimeMatrix = new FlyTimeMatrix();
            flyTimeMatrix.Append(channel);

            var acFlyPattern = DatFileUtils.Create<ACFlyPattern>();
            acFlyPattern.amplitudeUnit = (byte)AmplitudeUnit.mV;
            acFlyPattern.channel = (short)channel.Number;
            acFlyPattern.HVEquipmentCode = DatFileUtils.ToASCIIBytes(ln.HVEquipmentCode, acFlyPattern.HVEquipmentCode.Length);
            acFlyPattern.HVEquipmentName = DatFileUtils.ToUnicode(ln.HVEquipmentName, acFlyPattern.HVEquipmentName.Length);
            acFlyPattern.testPositionCode = DatFileUtils.ToASCIIBytes(ln.TestPositionCode, 32);
            acFlyPattern.testPositionName = DatFileUtils.ToUnicode(ln.TestPositionName, 128);
            acFlyPattern.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            acFlyPattern.patternType = (byte)PatternType.AC_Pulse;
            acFlyPattern.dataType = (byte)DataType.FLOAT32;
            acFlyPattern.maxLimit = FloatMarshal.ToBytes(5000.0f);
            acFlyPattern.minLimit = FloatMarshal.ToBytes(-5000.0f);
            acFlyPattern.signalSource = (byte)SignalSource.equipment;
            // n and dataLength set here are provisional; both are replaced once the fly-time cloud
            // is built.
            acFlyPattern.n = channel.Count;
            acFlyPattern.sensorType = 255;
            acFlyPattern.dataLength = Marshal.SizeOf<ACPhasePattern>() + (2 * acPhasePattern.n * 4);
            acFlyPattern.intervalUnit = 3;
            DatFileUtils.Fill(acFlyPattern.reserved, 255);

            if (pdexpert != null)
            {
                foreach (var item in pdexpert)
                {
                    acFlyPattern.PDTypeProbability[(byte)item.Key] = item.Value;
                }
            }

            DatFileUtils.CheckPrpb(acFlyPattern.PDTypeProbability);

            // Counts the (x, y) pairs actually written to the fly-time payload.
            int n = 0;

            var matrix = new byte[0];
            // Expands the count matrix into a point cloud: each cell with count c writes c
            // identical pairs, the x index scaled onto MinX..MaxX and the y index onto MinY..MaxY
            // then multiplied by 1000. With xLength 100, index 0 maps to MinX and index 99 to
            // MaxX; with xLength 1 the zero-width range makes Scale return MinX. Cells with zero
            // or negative counts add nothing.
            using (var ms = new MemoryStream())
            {
                var xLength = flyTimeMatrix.Matrix.GetLength(0);
                var yLength = flyTimeMatrix.Matrix.GetLength(1);

                for (int x = 0; x < xLength; x++)
                {
                    float fx = (float)Scale(x, 0, xLength - 1, flyTimeMatrix.MinX, flyTimeMatrix.MaxX);
                    for (int y = 0; y < yLength; y++)
                    {
                        float fy = (float)(Scale(y, 0, yLength - 1, flyTimeMatrix.MinY, flyTimeMatrix.MaxY) * 1000);
                        if (flyTimeMatrix.Matrix[x, y] > 0)
                        {
                            for (int i = 0; i < flyTimeMatrix.Matrix[x, y]; i++)
                            {
                                ms.Write(BitConverter.GetBytes(fx), 0, 4);
                                ms.Write(BitConverter.GetBytes(fy), 0, 4);
                                n++;
                            }
                        }
                    }
                }

                matrix = ms.ToArray();
            }

            // The record now carries the real point count and payload size; it must be final
            // before it is serialized below.
            acFlyPattern.dataLength = Marshal.SizeOf<ACPhasePattern>() + matrix.Length;
            acFlyPattern.n = n;

            // The waveform comes from the acoustic device channel numbered like the pulse channel;
            // the first match wins.
            var acChannel = acDEvice.FirstOrDefault(d => d.Number == channel.Number);

            var acWaveform = DatFileUtils.Create<ACWaveform>();
            acWaveform.amplitudeUnit = (byte)AmplitudeUnit.mV;
            acWaveform.channel = (short)channel.Number;
            acWaveform.HVEquipmentCode = DatFileUtils.ToASCIIBytes(ln.HVEquipmentCode, acWaveform.HVEquipmentCode.Length);
            acWaveform.HVEquipmentName = DatFileUtils.ToUnicode(ln.HVEquipmentName, acWaveform.HVEquipmentName.Length);
            acWaveform.testPositionCode = DatFileUtils.ToASCIIBytes(ln.TestPositionCode, 32);
            acWaveform.testPositionName = DatFileUtils.ToUnicode(ln.TestPositionName, 128);
            acWaveform.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            acWaveform.patternType = (byte)PatternType.AC_Waveform;
            acWaveform.dataType = (byte)DataType.FLOAT32;
            acWaveform.maxLimit = FloatMarshal.ToBytes(5000.0f);
            acWaveform.minLimit = FloatMarshal.ToBytes(-5000.0f);
            acWaveform.signalSource = (byte)SignalSource.equipment;
            // acChannel comes from FirstOrDefault; a device with no channel numbered like this
            // one gives a waveform with no points.
            acWaveform.n = acChannel?.Points.Count ?? 0;
            acWaveform.sensorType = 255;
            acWaveform.dataLength = Marshal.SizeOf<ACWaveform>() + (acWaveform.n * 4);
            DatFileUtils.Fill(acWaveform.reserved, 255);
            // The stored rate is divided by downsample to match the thinned samples, and keeps its
            // Create default when no channel matched.
            if (acChannel != null)
                acWaveform.sampleRate = acChannel.SamplingRate / downsample;

            if (pdexpert != null)
            {
                foreach (var item in pdexpert)
                {
                    acWaveform.PDTypeProbability[(byte)item.Key] = item.Value;
                }
            }

            DatFileUtils.CheckPrpb(acWaveform.PDTypeProbability);

            // Keeps points 0, downsample, 2*downsample and so on; for 10 points and downsample 4
            // that is indices 0, 4 and 8, so 3 samples. These amplitudes are stored without the
            // factor of 1000 used by the other AC patterns.
            var acWaveformData = new List<float>();
            for (int i = 0; i < (acChannel?.Points.Count ?? 0); i += downsample)
            {
                acWaveformData.Add(acChannel.Points[i].Amplitude);
            }

            // n and dataLength are recomputed from the kept samples, replacing the values set from
            // the full point count.
            acWaveform.n = acWaveformData.Count;
            acWaveform.dataLength = Marshal.SizeOf<ACWaveform>() + (acWaveform.n * 4);
            var samples = acWaveformData.ToArray();
            // BlockCopy copies the float array's raw bytes, 4 per sample in the machine's byte
            // order.
            var acWaveformBytes = new byte[samples.Length * 4];
            Buffer.BlockCopy(samples, 0, acWaveformBytes, 0, acWaveformBytes.Length);

            var result = new byte[] { };
            // Write order defines the file layout: header, each pattern record immediately
            // followed by its payload, then END. Any change has to stay in step with patternCount
            // and each record's dataLength.
            using (var ms = new MemoryStream())
            {
                result = header.Serialize();
                ms.Write(result, 0, result.Length);
                result = acFeaturePattern.Serialize();
                ms.Write(result, 0, result.Length);
                result = acPhasePattern.Serialize();
                ms.Write(result, 0, result.Length);
                ms.Write(cloud, 0, cloud.Length);
                result = acFlyPattern.Serialize();
                ms.Write(result, 0, result.Length);
                ms.Write(matrix, 0, matrix.Length);
                result = acWaveform.Serialize();
                ms.Write(result, 0, result.Length);
                ms.Write(acWaveformBytes, 0, acWaveformBytes.Length);
                result = END().Serialize();
                ms.Write(result, 0, result.Length);
                result = ms.ToArray();
            }

            // Patches the total byte count into the first four bytes, inside the serialized
            // header, then a CRC32 over everything except the last four bytes into those last
            // four, which lie in the END record. The length goes in first so the checksum covers
            // it.
            Buffer.BlockCopy(BitConverter.GetBytes(result.Length), 0, result, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(CRC32.Calculate(result, result.Length - 4)), 0, result, result.Length - 4, 4);

            return result;
        }

        /// <summary>
        /// Wraps the buffer in zlib format via Ionic.Zlib; ConvertPRPD uses it for the sync
        /// waveform payload.
        /// </summary>
        public static byte[] Compress(byte[] data)
        {
            return ZlibStream.CompressBuffer(data);
        }

        /// <summary>
        /// Produces a file with a phase-resolved histogram (PRPD) and a per-period phase pattern
        /// (PRPS) for one channel, plus a third, compressed sync-waveform record when the device
        /// appendix has one. The histogram comes from the device's stored matrix for this channel
        /// when present and is otherwise binned from the channel's usable pulses; the per-period
        /// pattern is always built from those pulses.
        /// </summary>
        public static byte[] ConvertPRPD(IPdDevice<IComplexPulse> data,
										 PdChannel<IComplexPulse> channel,
										 UserCodeICU sys,
										 LogicalNode ln,
										 DateTime time,
										 Dictionary<PDType, byte> pdexpert,
										 Weather weather = Weather.Default,
										 byte hum = 50,
										 float tem = 25)
		{
			var header = DatFileUtils.Create<DatfileHeader>();
			header.deviceFirmwareVersion = DatFileUtils.Get4DigitVersion(sys.DeviceFirmwareVersion);
			header.deviceManufacturer = DatFileUtils.ToUnicode(sys.DeviceManufacturer, 32);
			header.deviceModel = DatFileUtils.ToUnicode(sys.DeviceModel, 32);
			header.deviceSerialNo = DatFileUtils.ToUnicode(sys.DeviceSerialNo, 32);
			header.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
			header.frequency = FloatMarshal.ToBytes((float)(1.0 / data.Period));
			header.humidity = hum;
			header.temperature = FloatMarshal.ToBytes(tem);
			// Two patterns by default; raised to three below if a sync waveform appendix is found.
			header.patternCount = 2;
			header.standardVersion = DatFileUtils.Get4DigitVersion(sys.StandardVersion);
			header.substationCode = DatFileUtils.ToASCIIBytes(sys.SubstationCode, 32);
			header.substationName = DatFileUtils.ToUnicode(sys.SubstationName, 128);
			header.weather = (byte)weather;
			DatFileUtils.Fill(header.reserved, 255);

			// The device's stored matrix for this channel, or null when the device has none or
			// none matches. Null means pulses are binned directly and the dBm defaults below
			// apply.
			var matrix = data.Matrix?.FirstOrDefault(i => i.Channel == channel.Number);

			// Defaults of dBm over -75..0 with UHF pattern types; the switch overrides them by
			// measurement type, and any type not listed keeps these defaults.
			var floor = -75f;
			var top = 0f;
            PatternType prpd = PatternType.UHF_PRPD;
            PatternType prps = PatternType.UHF_PRPS;
			AmplitudeUnit unit = AmplitudeUnit.dBm;
            if (matrix != null)
            {
                switch (matrix.MeasurementType)
                {
                    case MeasurementType.HF:
                        unit = AmplitudeUnit.V;
                        prpd = PatternType.HF_PRPD;
                        prps = PatternType.HF_PRPS;
                        top = 5.0f;
                        floor = -5.0f;
                        break;
                    case MeasurementType.ACO_mV:
                        unit = AmplitudeUnit.mV;
                        prpd = PatternType.AC_PRPD;
                        prps = PatternType.AC_PRPS;
                        top = 5000.0f;
                        floor = -5000.0f;
                        break;
                    case MeasurementType.UHF:
                        unit = AmplitudeUnit.dBuV;
                        prpd = PatternType.AC_PRPD;
                        prps = PatternType.AC_PRPS;
                        top = 0.0f;
                        floor = 200.0f;
                        break;
                    case MeasurementType.dBmV:
                        unit = AmplitudeUnit.dBuV;
                        prpd = PatternType.AC_PRPD;
                        prps = PatternType.AC_PRPS;
                        top = 0.0f;
                        floor = 200.0f;
                        break;
                }
            }

            var prpdHeader = DatFileUtils.Create<PRPD_PRPS>();
            prpdHeader.amplitudeUnit = (byte)unit;
            prpdHeader.bandwidth = 0xFF;
            prpdHeader.channel = (short)channel.Number;
            prpdHeader.HVEquipmentCode = DatFileUtils.ToASCIIBytes(ln.HVEquipmentCode, prpdHeader.HVEquipmentCode.Length);
            prpdHeader.HVEquipmentName = DatFileUtils.ToUnicode(ln.HVEquipmentName, prpdHeader.HVEquipmentName.Length);
            prpdHeader.testPositionCode = DatFileUtils.ToASCIIBytes(ln.TestPositionCode, 32);
            prpdHeader.testPositionName = DatFileUtils.ToUnicode(ln.TestPositionName, 128);
            prpdHeader.patternGenerationTime = DatFileUtils.ToTORROZOTime(time);
            prpdHeader.patternType = (byte)prpd;
            prpdHeader.dataType = (byte)DataType.INT32;
            prpdHeader.maxLimit = FloatMarshal.ToBytes(top);
            prpdHeader.minLimit = FloatMarshal.ToBytes(floor);
            prpdHeader.signalSource = (byte)SignalSource.equipment;
            // Both axes default to 256 bins and shrink to the stored matrix's Mx and My when those
            // are smaller, never growing beyond 256.
            prpdHeader.m = 256;
            prpdHeader.n = 256;

            if (matrix != null && matrix.Mx < prpdHeader.m)
                prpdHeader.m = matrix.Mx;
            if (matrix != null && matrix.My < prpdHeader.n)
                prpdHeader.n = matrix.My;

            // The payload is m * n int32 counts; 256 by 256 bins gives 262144 bytes after the
            // record.
            prpdHeader.dataLength = (prpdHeader.m * prpdHeader.n * 4) + Marshal.SizeOf<PRPD_PRPS>();
            DatFileUtils.Fill(prpdHeader.reserved, 0xFF);
            prpdHeader.lowerFrequency = FloatMarshal.ToBytes(NOFREQ);
            prpdHeader.higherFrequency = FloatMarshal.ToBytes(NOFREQ);
            if (pdexpert != null)
            {
                foreach (var item in pdexpert)
                {
                    prpdHeader.PDTypeProbability[(byte)item.Key] = item.Value;
                }
            }

            DatFileUtils.CheckPrpb(prpdHeader.PDTypeProbability);

            // Only pulses passing CanUsePulse feed the pulse-built histogram and the per-period
            // pattern.
            var pulses = channel
                .Where(c => c.CanUsePulse())
                .ToArray();

			int[,] prpd_matrix = new int[prpdHeader.m, prpdHeader.n];

			// Without a stored matrix, each pulse adds one to the bin for its phase, scaled from
			// 0..360 onto 0..m-1, and its amplitude, scaled from the pattern limits onto 0..n-1,
			// both rounded. Scale clamps, so out-of-range values land in the edge bins. Math.Round
			// rounds halves to even: phase 180 with m 256 gives 127.5 and bin 128.
			if (matrix == null)
			{
				foreach (IComplexPulse p in pulses)
				{
					int x = (int)Math.Round(Scale(p.Phase, 0, 360, 0, prpdHeader.m - 1));
					int y = (int)Math.Round(Scale(p.ActualAmplitude, FloatMarshal.ToFloat(prpdHeader.minLimit), FloatMarshal.ToFloat(prpdHeader.maxLimit), 0, prpdHeader.n - 1));
					prpd_matrix[x, y]++;
				}
			}
			else
			{
				// Each stored item maps its X index back to degrees, applies the channel shift,
				// any additional shift and the user phase correction through ShiftPhase, then
				// re-bins onto this pattern's m phase bins. Its Y index goes to MinAmp..MaxAmp and
				// then into the pattern limits. The item's Count is added, so items landing in one
				// bin accumulate.
				if (matrix.Items.Count > 0)
				{
					double phase;
                    foreach (var i in matrix.Items)
					{
						phase = Scale(i.X, 0, matrix.Mx - 1, 0, 360).ShiftPhase(matrix.ChannelShift);
                        if (matrix.AdditionalShift.HasValue)
                            phase = phase.ShiftPhase(matrix.AdditionalShift.Value);
                        if (matrix.ChannelPhase != matrix.ChannelPhaseUser)
                            phase = phase.ShiftPhase(matrix.ChannelPhase, matrix.ChannelPhaseUser);

                        int x = (int)Math.Round(Scale(phase, 0, 360, 0, prpdHeader.m - 1));
						int y = (int)Math.Round(Scale(Scale(i.Y, 0, matrix.My - 1, matrix.MinAmp, matrix.MaxAmp), FloatMarshal.ToFloat(prpdHeader.minLimit), FloatMarshal.ToFloat(prpdHeader.maxLimit), 0, prpdHeader.n - 1));
						prpd_matrix[x, y] += i.Count;
					}
				}
			}

            // BlockCopy walks the 2D array in row-major order, so all n amplitude bins of phase
            // bin 0 come first, then those of phase bin 1, and so on.
            byte[] prpdData = new byte[(prpdHeader.m * prpdHeader.n * 4)];
			Buffer.BlockCopy(prpd_matrix, 0, prpdData, 0, prpdData.Length);

            var prpsHeader = DatFileUtils.Create<PRPD_PRPS>();
            prpsHeader.amplitudeUnit = (byte)unit;
            prpsHeader.bandwidth = 0xFF;
            prpsHeader.channel = (short)channel.Number;
            prpsHeader.HVEquipmentCode = DatFileUtils.ToASCIIBytes(ln.HVEquipmentCode, prpsHeader.HVEquipmentCode.Length);
            prpsHeader.HVEquipmentName = DatFileUtils.ToUnicode(ln.HVEquipmentName, prpsHeader.HVEquipmentName.Length);
            prpsHeader.testPositionCode = DatFileUtils.ToASCIIBytes(ln.TestPositionCode, 32);
            prpsHeader.testPositionName = DatFileUtils.ToUnicode(ln.TestPositionName, 128);
            prpsHeader.patternGenerationTime = DatFileUtils.ToTORROZOTime(time);
            prpsHeader.patternType = (byte)prps;
            prpsHeader.dataType = (byte)DataType.FLOAT32;
            prpsHeader.maxLimit = FloatMarshal.ToBytes(top);
            prpsHeader.minLimit = FloatMarshal.ToBytes(floor);
            prpsHeader.signalSource = (byte)SignalSource.equipment;
            // PRPS uses the same phase bin count as PRPD, capped at 256 or at the stored Mx.
            prpsHeader.m = 256;

            if (matrix != null && matrix.Mx < prpsHeader.m)
                prpsHeader.m = matrix.Mx;

            // p is the number of period rows: measurement length times the header frequency,
            // rounded, so 1 times 50 gives 50. The frequency is read back from the header bytes,
            // so it has float precision.
            prpsHeader.p = (int)Math.Round(channel.MeasureLength * FloatMarshal.ToFloat(header.frequency));
            prpsHeader.dataLength = (prpsHeader.m * prpsHeader.p * 4) + Marshal.SizeOf<PRPD_PRPS>();
            DatFileUtils.Fill(prpsHeader.reserved, 0xFF);
            prpsHeader.lowerFrequency = FloatMarshal.ToBytes(NOFREQ);
            prpsHeader.higherFrequency = FloatMarshal.ToBytes(NOFREQ);

            if (pdexpert != null)
            {
                foreach (var item in pdexpert)
                {
                    prpsHeader.PDTypeProbability[(byte)item.Key] = item.Value;
                }
            }

            DatFileUtils.CheckPrpb(prpsHeader.PDTypeProbability);

            var period = data.Period;

            // periodCount is at least 1 and bounds what GetPeriod can return.
            var periodCount = Math.Max(Math.Round(channel.MeasureLength / period), 1);

            // One row per period and one column per phase bin; each cell holds the amplitude of
            // the last pulse written to it, not a sum. Unlike PRPD, the phase index is truncated
            // rather than rounded.
            var prps_matrix = new float[prpsHeader.p, prpsHeader.m];
            foreach (IComplexPulse p in pulses)
            {
                int y = (int)GetPeriod(p, (int)periodCount, period);
                int x = (int)Scale(p.Phase, 0, 360, 0, prpsHeader.m - 1);
                // A pulse whose period index reaches p ends the loop, so no pulse after it in the
                // array is placed.
                if (y >= prpsHeader.p)
                    break;
                prps_matrix[y, x] = (float)p.ActualAmplitude;
            }

            // Serialized period by period, each row being m float32 amplitudes.
            byte[] prpsData = new byte[(prpsHeader.m * prpsHeader.p * 4)];
            Buffer.BlockCopy(prps_matrix, 0, prpsData, 0, prpsData.Length);

            USER_DATA floatingWaveformDataHeader = new USER_DATA();
            byte[] floatingWaveformData = null;
            // Only an appendix item of type SyncWaveform that is also a WaveformAppendixSync is
            // used. Otherwise no third record is written and floatingWaveformDataHeader stays
            // unused.
            var waveformAppendix = data?.Appendix?.Items.FirstOrDefault(i => i.Type == JalvaRel.Data.CommonDataModel.AppendixType.SyncWaveform) as WaveformAppendixSync;
            if (waveformAppendix != null)
            {
                // Keeps patternCount in step with the extra record written below.
                header.patternCount++;
                floatingWaveformData = Compress(waveformAppendix.ToArray());
                floatingWaveformDataHeader = DatFileUtils.Create<USER_DATA>();
                floatingWaveformDataHeader.amplitudeUnit = (byte)unit;
                floatingWaveformDataHeader.bandwidth = 255;
                floatingWaveformDataHeader.channel = (short)channel.Number;
                floatingWaveformDataHeader.HVEquipmentCode = DatFileUtils.ToASCIIBytes(ln.HVEquipmentCode, prpsHeader.HVEquipmentCode.Length);
                floatingWaveformDataHeader.HVEquipmentName = DatFileUtils.ToUnicode(ln.HVEquipmentName, prpsHeader.HVEquipmentName.Length);
                floatingWaveformDataHeader.testPositionCode = DatFileUtils.ToASCIIBytes(ln.TestPositionCode, 32);
                floatingWaveformDataHeader.testPositionName = DatFileUtils.ToUnicode(ln.TestPositionName, 128);
                floatingWaveformDataHeader.patternGenerationTime = DatFileUtils.ToTORROZOTime(time);
                floatingWaveformDataHeader.patternType = 0x90;
                floatingWaveformDataHeader.dataType = 1;
                floatingWaveformDataHeader.maxLimit = FloatMarshal.ToBytes(top);
                floatingWaveformDataHeader.minLimit = FloatMarshal.ToBytes(floor);
                floatingWaveformDataHeader.signalSource = (byte)SignalSource.equipment;
                // PayloadSize and dataLength count the compressed bytes, not the raw waveform.
                floatingWaveformDataHeader.PayloadSize = floatingWaveformData.Length;
                floatingWaveformDataHeader.UserDataType = USER_DATA_Type.CompressedSuncWaveform;
                floatingWaveformDataHeader.dataLength = floatingWaveformDataHeader.PayloadSize + Marshal.SizeOf<USER_DATA>();
                DatFileUtils.Fill(floatingWaveformDataHeader.reserved, 255);
                floatingWaveformDataHeader.lowerFrequency = FloatMarshal.ToBytes(NOFREQ);
                floatingWaveformDataHeader.higherFrequency = FloatMarshal.ToBytes(NOFREQ);
            }

            byte[] result = null;
            using (var ms = new MemoryStream())
            {
                result = header.Serialize();
                ms.Write(result, 0, result.Length);

                result = prpdHeader.Serialize();
                ms.Write(result, 0, result.Length);
                ms.Write(prpdData, 0, prpdData.Length);

                result = prpsHeader.Serialize();
                ms.Write(result, 0, result.Length);
                ms.Write(prpsData, 0, prpsData.Length);

                // The optional record goes last, right before END, with its compressed payload
                // after it.
                if (floatingWaveformData != null)
                {
                    result = floatingWaveformDataHeader.Serialize();
                    ms.Write(result, 0, result.Length);
                    ms.Write(floatingWaveformData, 0, floatingWaveformData.Length);
                }

                result = END().Serialize();
                ms.Write(result, 0, result.Length);
                result = ms.ToArray();
            }

            // Same length and CRC32 patching as in ConvertAC.
            Buffer.BlockCopy(BitConverter.GetBytes(result.Length), 0, result, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(CRC32.Calculate(result, result.Length - 4)), 0, result, result.Length - 4, 4);

            return result;
        }

        /// <summary>
        /// Builds a file holding only the header and the END record, with a fixed header frequency
        /// of 50 and a pattern count of 0.
        /// </summary>
        public static byte[] ConvertEmpty(UserCodeICU sys,
                                          DateTime time,
                                          Weather weather = Weather.Default,
                                          byte hum = 50,
                                          float tem = 25)
        {
            var header = DatFileUtils.Create<DatfileHeader>();
            header.deviceFirmwareVersion = DatFileUtils.Get4DigitVersion(sys.DeviceFirmwareVersion);
            header.deviceManufacturer = DatFileUtils.ToUnicode(sys.DeviceManufacturer, 32);
            header.deviceModel = DatFileUtils.ToUnicode(sys.DeviceModel, 32);
            header.deviceSerialNo = DatFileUtils.ToUnicode(sys.DeviceSerialNo, 32);
            header.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            header.frequency = FloatMarshal.ToBytes(50);
            header.humidity = hum;
            header.temperature = FloatMarshal.ToBytes(tem);
            header.patternCount = 0;
            header.standardVersion = DatFileUtils.Get4DigitVersion(sys.StandardVersion);
            header.substationCode = DatFileUtils.ToASCIIBytes(sys.SubstationCode, 32);
            header.substationName = DatFileUtils.ToUnicode(sys.SubstationName, 128);
            header.weather = (byte)weather;
            DatFileUtils.Fill(header.reserved, 255);

            byte[] result = null;
            using (var ms = new MemoryStream())
            {
                result = header.Serialize();
                ms.Write(result, 0, result.Length);
                result = END().Serialize();
                ms.Write(result, 0, result.Length);
                result = ms.ToArray();
            }

            // Same length and CRC32 patching as in the other converters.
            Buffer.BlockCopy(BitConverter.GetBytes(result.Length), 0, result, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(CRC32.Calculate(result, result.Length - 4)), 0, result, result.Length - 4, 4);

            return result;
        }

        /// <summary>
        /// Closing record that every converter writes last; its last four bytes receive the file
        /// CRC32 once the whole buffer is assembled.
        /// </summary>
        private static DatFileEnd END()
        {
            var end = DatFileUtils.Create<DatFileEnd>();
            DatFileUtils.Fill(end.reserved, 255);
            return end;
        }
    }
}
