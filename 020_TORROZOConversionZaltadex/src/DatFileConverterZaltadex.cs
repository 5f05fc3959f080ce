/*
 * Turns one channel of partial-discharge measurements into a binary data file and returns it as a
 * byte array. Convert reads the measurement type of the channel's matrix and sends the work to
 * ConvertAC (acoustic data with a transport matrix and an appendix), ConvertTEV (dBmV) or
 * ConvertPRPD (every other case). Each converter fills a header struct and one or more pattern
 * structs, then writes them in a fixed order: header, each pattern followed by its payload bytes,
 * and an END block. The first four bytes are then overwritten with the total length, and the last
 * four with a CRC32 of everything before them. Scale and GetPeriod map measured values onto grid
 * cells; Compress zlib-packs the sync-waveform payload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using JalvaRel.Data;
using JalvaRel.Data.CommonDataModel;
using TORROZO.Conversion.Utils;
using Ionic.Zlib; 

namespace TORROZO.Conversion.Zaltadex
{
    public static class DatFileConverterZaltadex
    {
        /// <summary>
        /// Written into the lowerFrequency and higherFrequency fields of patterns as float NaN, so
        /// those fields carry no band.
        /// </summary>
        static readonly float NOFREQ = float.NaN;

        /// <summary>
        /// Maps value linearly from [min, max] onto [minScale, maxScale] and clamps the result to
        /// that range. Example: value 128, range 0..255, target 0..360 gives 128/255*360 ≈ 180.7. A
        /// degenerate source range (max == min) divides by zero, and the NaN or infinity that
        /// results is replaced by minScale.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static double Scale(double value,
                                    double min, double max,
                                    double minScale, double maxScale)
        {
            var res = minScale + (value - min) / (max - min) * (maxScale - minScale);

            // Catches the zero-width source range and non-finite input. Without this, NaN would
            // reach the integer casts that callers use as array indices.
            if (double.IsNaN(res) || double.IsInfinity(res)) return minScale;
            if (res < minScale) return minScale;
            if (res > maxScale) return maxScale;
            return res;
        }
        /// <summary>
        /// Converts a pulse's ActualTimeOfArrival into a period index: the value is divided by
        /// 1000, then by periodLenght, and clamped to [0, periodCount]. Example: arrival 50 with
        /// period 0.02 gives 0.05 / 0.02 = 2.5, which the caller truncates to 2. The upper clamp is
        /// periodCount itself, not periodCount - 1.
        /// </summary>
        static double GetPeriod(IComplexPulse complexPulse, int periodCount, double periodLenght)
        {
            var res = complexPulse.ActualTimeOfArrival / 1000d;
            res /= periodLenght;
            if (res < 0) res = 0;
            else if (res >= periodCount) res = periodCount;
            return res;
        }
        /// <summary>
        /// Builds a file with one TEV amplitude pattern. It reads the channel's matrix, converts
        /// each item's row index into an amplitude, and stores both the largest amplitude and the
        /// amplitude of the last item. The method expects a matrix for the channel, because
        /// prpd.Items is read without a null check.
        /// </summary>
        public static byte[] ConvertTEV(
            IPdDevice<IComplexPulse> data,
            PdChannel<IComplexPulse> channel,
            DeviceInfoZaltadex sys,
            DateTime time,
            Dictionary<PDType, byte> pdexpert,
            Weather weather = Weather.Default,
            byte hum = 50,
            float tem = 25f)
        {
            // Takes the first matrix whose Channel matches this channel; there may be none, and
            // then this is null.
            var prpd = data.Matrix?.FirstOrDefault(i => i.Channel == channel.Number);

            DatfileHeader h = DatFileUtils.Create<DatfileHeader>();
            h.deviceFirmwareVersion = DatFileUtils.Get4DigitVersion(sys.DeviceFirmwareVersion);
            h.deviceManufacturer = DatFileUtils.ToUnicode(sys.DeviceManufacturer, 32);
            h.deviceModel = DatFileUtils.ToUnicode(sys.DeviceModel, 32);
            h.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            // The mains frequency is the inverse of the device period: a period of 0.02 gives 50.
            h.frequency = FloatMarshal.ToBytes((float)(1 / data.Period));
            // Humidity is written as 0xff, not taken from the hum parameter.
            h.humidity = 0xff;
            h.temperature = FloatMarshal.ToBytes(tem);
            h.patternCount = 1;
            h.standardVersion = DatFileUtils.Get4DigitVersion(sys.StandardVersion);
            h.weather = (byte)weather;
            DatFileUtils.Fill(h.reserved, 0xff);

            var pattern = DatFileUtils.Create<TEVAmplitude>();
            pattern.amplitudeUnit = (byte)AmplitudeUnit.dBmV;
            pattern.channel = 1;
            pattern.testPositionCode = DatFileUtils.ToASCIIBytes(sys.TestPositionCode, 32);
            pattern.testPositionName = DatFileUtils.ToUnicode(sys.TestPositionName, 128);
            pattern.patternType = (byte)PatternType.TEV_AMPLITUDE;
            pattern.dataType = (byte)DataType.INT32;
            pattern.maxLimit = FloatMarshal.ToBytes(80);
            pattern.minLimit = FloatMarshal.ToBytes(-30);
            pattern.signalSource = (byte)InSource.INTERNAL;
            pattern.maxAmplitude = FloatMarshal.ToBytes(float.MinValue);
            // The TEV pattern carries no payload after the struct, so its length is the struct
            // size alone.
            pattern.dataLength = Marshal.SizeOf<TEVAmplitude>();
            DatFileUtils.Fill(pattern.reserved, 0xff);
            // maxVal starts at float.MinValue, so with no items the stored maximum stays
            // float.MinValue and the stored amplitude stays 0.
            float maxVal = float.MinValue;
            var val = 0f;
            foreach (var i in prpd.Items)
            {
                // Row index Y is mapped from 0..My-1 onto MinAmp..MaxAmp. Example: My 256, range
                // -30..80, Y 255 gives 80. val keeps the value of the last item, not the largest.
                val = (float)Scale(i.Y, 0, prpd.My-1, prpd.MinAmp, prpd.MaxAmp);
                if (val > maxVal) maxVal = val;
            }
            pattern.maxAmplitude = FloatMarshal.ToBytes(maxVal);
            pattern.amplitude = FloatMarshal.ToBytes(val);

            byte[] Result = null;

            using (MemoryStream Stream = new MemoryStream())
            {
                // The serialization order (header, pattern, END) is the file layout. The length
                // and CRC patch below assumes the header starts the buffer and END closes it.
                Result = h.Serialize();
                Stream.Write(Result, 0, Result.Length);
                Result = pattern.Serialize();
                Stream.Write(Result, 0, Result.Length);
                Result = END().Serialize();
                Stream.Write(Result, 0, Result.Length);
                Result = Stream.ToArray();
            }

            // The length goes into the first four bytes before the CRC is computed, so the CRC
            // covers the length too. Swapping these two steps would leave a CRC that no longer
            // matches the file.
            byte[] resultLength = BitConverter.GetBytes(Result.Length);
            Buffer.BlockCopy(resultLength, 0, Result, 0, 4);
            // The CRC runs over every byte except the final four, and the result is then stored in
            // exactly those four bytes.
            byte[] resultCrc = BitConverter.GetBytes(CRC32.Calculate(Result, Result.Length - 4));
            Buffer.BlockCopy(resultCrc, 0, Result, Result.Length - 4, 4);

            return Result;
        }
        /// <summary>
        /// Builds an acoustic file. It holds a feature pattern with four values (peak, rms, f1,
        /// f2), a phase pattern with one phase/amplitude pair per pulse, and a flight-time pattern
        /// expanded from a FlyTimeMatrix. When the appendix holds a high-frequency acoustic
        /// waveform, a waveform pattern is added as well.
        /// </summary>
        public static byte[] ConvertAC(
            IPdDevice<IComplexPulse> data,
            PdChannel<IComplexPulse> channel,
            WaveformAppendix acDEvice,
            DateTime time,
            Dictionary<PDType, byte> pdexpert,
            float peak, float rms, float f1, float f2,
            DeviceInfoZaltadex sys,
            Weather weather = Weather.Default,
            byte hum = 50,
            float tem = 25f,
            FlyTimeMatrix flyMatrix = null)
        {
            // Picks the high-frequency acoustic waveform with the largest ActualAmpMax. If there is
            // no appendix or no such waveform, this is null and only three patterns are written.
            var uhfData = acDEvice?.Waveform?.Where(i => i.Header.Source == WaveformSource.AcousticHighFreq)?.OrderByDescending(i => i.Header.ActualAmpMax)?.FirstOrDefault();

            // Unlike the TEV header, this one takes humidity from hum and also sets the substation
            // code and name.
            DatfileHeader h = DatFileUtils.Create<DatfileHeader>();
            h.deviceFirmwareVersion = DatFileUtils.Get4DigitVersion(sys.DeviceFirmwareVersion);
            h.deviceManufacturer = DatFileUtils.ToUnicode(sys.DeviceManufacturer, 32);
            h.deviceModel = DatFileUtils.ToUnicode(sys.DeviceModel, 32);
            h.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            h.frequency = FloatMarshal.ToBytes((float)(1 / data.Period));
            h.humidity = hum;
            h.temperature = FloatMarshal.ToBytes(tem);
            // This count must match the patterns written below: the waveform pattern is serialized
            // only when uhfData is not null.
            h.patternCount = (uhfData is null) ? (short)3 : (short)4;
            h.standardVersion = DatFileUtils.Get4DigitVersion(sys.StandardVersion);
            h.substationCode = DatFileUtils.ToASCIIBytes(sys.SubstationCode, 32);
            h.substationName = DatFileUtils.ToUnicode(sys.SubstationName, 128);
            h.weather = (byte)weather;
            DatFileUtils.Fill(h.reserved, 0xff);

            // The feature pattern has no payload after it; its four values are stored in the
            // struct fields.
            var pattern = DatFileUtils.Create<ACFeaturePattern>();
            pattern.amplitudeUnit = (byte)AmplitudeUnit.dBuV;
            pattern.bandwidth = 0xff;
            pattern.channel = (short)channel.Number;
            pattern.HVEquipmentCode = DatFileUtils.ToASCIIBytes(sys.HVEquipmentCode, pattern.HVEquipmentCode.Length);
            pattern.HVEquipmentName = DatFileUtils.ToUnicode(sys.HVEquipmentName, pattern.HVEquipmentName.Length);
            pattern.testPositionCode = DatFileUtils.ToASCIIBytes(sys.TestPositionCode, 32);
            pattern.testPositionName = DatFileUtils.ToUnicode(sys.TestPositionName, 128);
            pattern.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            pattern.frequency = FloatMarshal.ToBytes((float)(1 / data.Period));
            pattern.patternType = (byte)PatternType.AC_FEATURE;
            pattern.dataType = (byte)DataType.FLOAT32;
            pattern.maxLimit = FloatMarshal.ToBytes((float)5e+3);
            pattern.minLimit = FloatMarshal.ToBytes((float)-5e+3);
            pattern.signalSource = (byte)InSource.INTERNAL;
            // n is 4 because the feature pattern holds exactly four values: peak, rms, f1 and f2.
            pattern.n = 4;
            pattern.sensorType = 0xff;
            pattern.dataLength = Marshal.SizeOf<ACFeaturePattern>();
            pattern.signalPeak = FloatMarshal.ToBytes(peak);
            pattern.signalRMS = FloatMarshal.ToBytes(rms);
            pattern.signalF1 = FloatMarshal.ToBytes(f1);
            pattern.signalF2 = FloatMarshal.ToBytes(f2);
            DatFileUtils.Fill(pattern.reserved, 0xff);
            pattern.lowerFrequency = FloatMarshal.ToBytes(NOFREQ);
            pattern.higherFrequency = FloatMarshal.ToBytes(NOFREQ);
            
            // The byte value of each PDType key indexes the probability array, and a later key
            // overwrites nothing but its own slot. A null dictionary leaves the array as Create
            // produced it.
            if (pdexpert != null)
            {
                foreach (var p in pdexpert)
                {
                    pattern.PDTypeProbability[(byte)(p.Key)] = p.Value;
                }
            }

            // Every probability array is passed through CheckPrpb after it is filled, whatever
            // pdexpert held.
            DatFileUtils.CheckPrpb(pattern.PDTypeProbability);

            ACPhasePattern prpd = DatFileUtils.Create<ACPhasePattern>();
            prpd.amplitudeUnit = (byte)AmplitudeUnit.dBuV;
            prpd.channel = (short)channel.Number;
            prpd.HVEquipmentCode = DatFileUtils.ToASCIIBytes(sys.HVEquipmentCode, prpd.HVEquipmentCode.Length);
            prpd.HVEquipmentName = DatFileUtils.ToUnicode(sys.HVEquipmentName, prpd.HVEquipmentName.Length);
            prpd.testPositionCode = DatFileUtils.ToASCIIBytes(sys.TestPositionCode, 32);
            prpd.testPositionName = DatFileUtils.ToUnicode(sys.TestPositionName, 128);
            prpd.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            prpd.patternType = (byte)PatternType.simpleACPRPD;
            prpd.dataType = (byte)DataType.FLOAT32;
            prpd.maxLimit = FloatMarshal.ToBytes((float)5e+3);
            prpd.minLimit = FloatMarshal.ToBytes((float)-5e+3);
            prpd.signalSource = (byte)InSource.INTERNAL;
            // One entry per pulse, each entry two float32 values of 4 bytes. Example: 100 pulses
            // give 800 payload bytes after the struct.
            prpd.n = channel.Count;
            prpd.sensorType = 0xff;
            prpd.dataLength = Marshal.SizeOf<ACPhasePattern>() + 2 * prpd.n * 4;
            DatFileUtils.Fill(prpd.reserved, 0xff);

            if (pdexpert != null)
            {
                foreach (var p in pdexpert)
                {
                    prpd.PDTypeProbability[(byte)(p.Key)] = p.Value;
                }
            }

            DatFileUtils.CheckPrpb(prpd.PDTypeProbability);

            // The zeroed array is replaced by the stream contents, so the payload is exactly eight
            // bytes for each pulse in the channel's enumeration order.
            var pattern1 = new byte[2 * prpd.n * 4];
            using (MemoryStream Stream = new MemoryStream())
            {
                foreach (var p in channel)
                {
                    // Phase is written first, then ActualAmplitude, both as float32.
                    Stream.Write(BitConverter.GetBytes((float)p.Phase), 0, 4);
                    Stream.Write(BitConverter.GetBytes((float)(p.ActualAmplitude * 1.0f)), 0, 4);
                }
                pattern1 = Stream.ToArray();
            }


            // With no fly map passed in, one is built from this channel's own pulses.
            if (flyMatrix == null)
            {
                flyMatrix = new FlyTimeMatrix();
                flyMatrix.Append(channel);
            }

            ACFlyPattern flyTime = DatFileUtils.Create<ACFlyPattern>();
            flyTime.amplitudeUnit = (byte)AmplitudeUnit.dBuV;
            flyTime.channel = (short)channel.Number;
            flyTime.HVEquipmentCode = DatFileUtils.ToASCIIBytes(sys.HVEquipmentCode, flyTime.HVEquipmentCode.Length);
            flyTime.HVEquipmentName = DatFileUtils.ToUnicode(sys.HVEquipmentName, flyTime.HVEquipmentName.Length);
            flyTime.testPositionCode = DatFileUtils.ToASCIIBytes(sys.TestPositionCode, 32);
            flyTime.testPositionName = DatFileUtils.ToUnicode(sys.TestPositionName, 128);
            flyTime.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            flyTime.patternType = (byte)PatternType.simpleACFlyTime;
            flyTime.dataType = (byte)DataType.FLOAT32;
            flyTime.maxLimit = FloatMarshal.ToBytes((float)5e+3);
            flyTime.minLimit = FloatMarshal.ToBytes((float)-5e+3);
            flyTime.signalSource = (byte)InSource.INTERNAL;
            flyTime.n = channel.Count;
            flyTime.sensorType = 0xff;
            // This length and the n above are provisional; both are recomputed once the
            // flight-time payload has been built.
            flyTime.dataLength = Marshal.SizeOf<ACPhasePattern>() + 2 * prpd.n * 4;
            flyTime.intervalUnit = (byte)TimeUnit.uS;
            DatFileUtils.Fill(flyTime.reserved, 0xff);

            if (pdexpert != null)
            {
                foreach (var p in pdexpert)
                {
                    flyTime.PDTypeProbability[(byte)(p.Key)] = p.Value;
                }
            }

            DatFileUtils.CheckPrpb(flyTime.PDTypeProbability);

            // count ends as the number of pairs written, which becomes flyTime.n.
            var count = 0;
            byte[] pattern2 = null;
            using (MemoryStream Stream = new MemoryStream())
            {
                var my = flyMatrix.Matrix.GetLength(0);
                var mx = flyMatrix.Matrix.GetLength(1);

                for (int y = 0; y < my; y++)
                {
                    // Row y is mapped onto MinX..MaxX and column x onto MinY..MaxY of the fly
                    // matrix. Each pair is written as the row value, then the column value.
                    var yt = (float)Scale(y, 0, my - 1, flyMatrix.MinX, flyMatrix.MaxX);
                    for (int x = 0; x < mx; x++)
                    {
                        var xt = (float)(Scale(x, 0, mx - 1, flyMatrix.MinY, flyMatrix.MaxY) * 1.0);
                        // When AmpConvertion is set, the column value is converted from dBuV to mV
                        // before writing.
                        if (flyMatrix.AmpConvertion) xt = (float)StandardUnitConverter.ConvertDBuVToMv(xt);
                        // A cell with count k writes the same pair k times, so the payload expands
                        // the histogram into individual points. Example: a cell holding 3 yields
                        // three identical pairs and adds 3 to count. Cells of zero or less write
                        // nothing.
                        if (flyMatrix.Matrix[y, x] > 0) for (int z = 0; z < flyMatrix.Matrix[y, x]; z++)
                        {
                            Stream.Write(BitConverter.GetBytes(yt), 0, 4);
                            Stream.Write(BitConverter.GetBytes(xt), 0, 4);
                            count++;
                        }
                    }
                }

                pattern2 = Stream.ToArray();
            }
            // Final length and count replace the provisional values. The length is the
            // ACPhasePattern size plus the actual payload bytes.
            flyTime.dataLength = Marshal.SizeOf<ACPhasePattern>() + pattern2.Length;
            flyTime.n = count;

            // The waveform struct is always created, but it is filled and written only when a
            // waveform was found.
            var patternUhf = DatFileUtils.Create<ACWaveform>();
            byte[] Uhf = null;
            if (uhfData != null)
            {
                patternUhf.amplitudeUnit = (byte)AmplitudeUnit.dBuV;
                patternUhf.channel = (short)0;
                patternUhf.HVEquipmentCode = DatFileUtils.ToASCIIBytes(sys.HVEquipmentCode, patternUhf.HVEquipmentCode.Length);
                patternUhf.HVEquipmentName = DatFileUtils.ToUnicode(sys.HVEquipmentName, patternUhf.HVEquipmentName.Length);
                patternUhf.testPositionCode = DatFileUtils.ToASCIIBytes(sys.TestPositionCode, 32);
                patternUhf.testPositionName = DatFileUtils.ToUnicode(sys.TestPositionName, 128);
                patternUhf.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
                patternUhf.patternType = (byte)PatternType.acWaveformInternal;
                patternUhf.dataType = (byte)DataType.FLOAT32;
                patternUhf.maxLimit = FloatMarshal.ToBytes((float)5e+3);
                patternUhf.minLimit = FloatMarshal.ToBytes((float)-5e+3);
                patternUhf.signalSource = (byte)InSource.INTERNAL;
                // The payload is treated as float32 samples, so the sample count is its byte
                // length divided by 4.
                patternUhf.n = uhfData.Payload.Length / 4;
                patternUhf.sensorType = 0xff;
                patternUhf.dataLength = Marshal.SizeOf<ACWaveform>() + patternUhf.n * 4;
                DatFileUtils.Fill(patternUhf.reserved, 0xff);
                // sampleRate is 1 / DT scaled by 1e9 and rounded. Example: DT 10 gives
                // 100,000,000.
                patternUhf.sampleRate = (long)Math.Round(1 / uhfData.Header.DT * 1E+9);
                if (pdexpert != null)
                {
                    foreach (var p in pdexpert)
                    {
                        patternUhf.PDTypeProbability[(byte)(p.Key)] = p.Value;
                    }
                }
                DatFileUtils.CheckPrpb(patternUhf.PDTypeProbability);
                patternUhf.dataLength = Marshal.SizeOf<ACWaveform>() + patternUhf.n * 4;
                // The raw waveform payload is written as stored, without conversion.
                Uhf = uhfData.Payload;
            }

            byte[] Result = null;

            // Layout: header, feature pattern, phase pattern plus pairs, flight-time pattern plus
            // pairs, optional waveform pattern plus samples, END. The header's patternCount
            // reflects whether the waveform is present.
            using (MemoryStream Stream = new MemoryStream())
            {
                Result = h.Serialize();
                Stream.Write(Result, 0, Result.Length);
                Result = pattern.Serialize();
                Stream.Write(Result, 0, Result.Length);
                Result = prpd.Serialize();
                Stream.Write(Result, 0, Result.Length);
                Stream.Write(pattern1, 0, pattern1.Length);
                Result = flyTime.Serialize();
                Stream.Write(Result, 0, Result.Length);
                Stream.Write(pattern2, 0, pattern2.Length);
                if (uhfData != null)
                {
                    Result = patternUhf.Serialize();
                    Stream.Write(Result, 0, Result.Length);
                    Stream.Write(Uhf, 0, Uhf.Length);
                }
                Result = END().Serialize();
                Stream.Write(Result, 0, Result.Length);
                Result = Stream.ToArray();
            }

            byte[] resultLength = BitConverter.GetBytes(Result.Length);
            Buffer.BlockCopy(resultLength, 0, Result, 0, 4);
            byte[] resultCrc = BitConverter.GetBytes(CRC32.Calculate(Result, Result.Length - 4));
            Buffer.BlockCopy(resultCrc, 0, Result, Result.Length - 4, 4);

            return Result;
        }
        /// <summary>
        /// Packs the buffer into a zlib stream; ConvertPRPD uses it for the sync-waveform user
        /// data.
        /// </summary>
        public static byte[] Compress(byte[] data)
        {
            return ZlibStream.CompressBuffer(data);
        }
        /// <summary>
        /// Entry point that chooses the converter from the first matrix found for the channel. With
        /// no matrix, with a type that is not handled, or with acoustic data lacking a transport
        /// matrix or appendix, it falls back to ConvertPRPD.
        /// </summary>
        public static byte[] Convert(
            IPdDevice<IComplexPulse> data,
            PdChannel<IComplexPulse> channel,
            DeviceInfoZaltadex sys,
            DateTime time,
            Dictionary<PDType, byte> pdexpert,
            Weather weather = Weather.Default,
            byte hum = 50,
            float tem = 25f,
            bool forcePrps = false,
            bool prpdOnly = false)
        {
            // Unlike ConvertPRPD, this lookup does not require the matrix to have items.
            var prpd = data.Matrix?.FirstOrDefault(i => i.Channel == channel.Number);
            if (prpd is null) return ConvertPRPD(data, channel, sys, time, pdexpert, weather, hum, tem, forcePrps, prpdOnly);
            switch (prpd.MeasurementType)
            {
                case MeasurementType.ACO_dBmkV:
                case MeasurementType.ACO_mV:
                    {
                        // The AC path needs both the matrix's transport source, for the four
                        // feature values, and the device appendix, from which the waveform is
                        // taken.
                        if(prpd.TransportMatrixSource != null && data.Appendix != null)
                        {
                            var add = AdditionalPrpdParamCalculator.Calculate(prpd.TransportMatrixSource);
                            var psig = add.Peak;
                            var rsig = add.Rms;
                            var p50 = add.P50;
                            var p100 = add.P100;

                            // A display setting decides whether the four feature values leave here
                            // in dBuV or are converted to mV.
                            if (InvaConstants.Display.LinearScaleForAcoustic)
                            {
                                psig = StandardUnitConverter.ConvertDBuVToMv(psig);
                                rsig = StandardUnitConverter.ConvertDBuVToMv(rsig);
                                p50 = StandardUnitConverter.ConvertDBuVToMv(p50);
                                p100 = StandardUnitConverter.ConvertDBuVToMv(p100);
                            }

                            // The first WaveformAppendix may be absent. ConvertAC then writes
                            // three patterns, and the matrix's FlyMap is used as the flight-time
                            // source.
                            return ConvertAC(data, channel, data.Appendix.Items.OfType<WaveformAppendix>().FirstOrDefault(), time, pdexpert,
                                (float)psig, (float)rsig, (float)p50, (float)p100, sys, weather, hum, tem, prpd.FlyMap);
                        }
                        return ConvertPRPD(data, channel, sys, time, pdexpert, weather, hum, tem, forcePrps, prpdOnly);
                    }
                case MeasurementType.dBmV:
                    {
                        return ConvertTEV(data, channel, sys, time, pdexpert, weather, hum, tem);
                    }
                default: return ConvertPRPD(data, channel, sys, time, pdexpert, weather, hum, tem, forcePrps, prpdOnly);
            }
        }
        /// <summary>
        /// Builds a phase-resolved file: a PRPD histogram grid of pulse counts, a PRPS grid holding
        /// one amplitude per period and phase bin, and, when present, a compressed sync waveform.
        /// The grid comes from the channel's matrix when one with items exists. Otherwise it comes
        /// from the individual pulses.
        /// </summary>
        public static byte[] ConvertPRPD(
            IPdDevice<IComplexPulse> data,
            PdChannel<IComplexPulse> channel,
            DeviceInfoZaltadex sys,
            DateTime time,
            Dictionary<PDType, byte> pdexpert,
            Weather weather = Weather.Default,
            byte hum = 50,
            float tem = 25f,
            bool forcePrps = false,
            bool prpdOnly = false)
        {

            // Only a matrix with at least one item counts here. forcePrps drops it, so both grids
            // are built from pulses instead.
            var prpd = data.Matrix?.FirstOrDefault(i => i.Channel == channel.Number && i.Items.Count>0);
            if (forcePrps) prpd = null;

            DatfileHeader h = DatFileUtils.Create<DatfileHeader>();
            h.deviceFirmwareVersion = DatFileUtils.Get4DigitVersion(sys.DeviceFirmwareVersion);
            h.deviceManufacturer = DatFileUtils.ToUnicode(sys.DeviceManufacturer, 32);
            h.deviceModel = DatFileUtils.ToUnicode(sys.DeviceModel, 32);
            h.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            h.frequency = FloatMarshal.ToBytes((float)(1 / data.Period));
            h.humidity = hum;
            h.temperature = FloatMarshal.ToBytes(tem);
            h.patternCount = (short)2;
            h.standardVersion = DatFileUtils.Get4DigitVersion(sys.StandardVersion);
            h.substationCode = DatFileUtils.ToASCIIBytes(sys.SubstationCode, 32);
            h.substationName = DatFileUtils.ToUnicode(sys.SubstationName, 128);
            h.weather = (byte)weather;
            DatFileUtils.Fill(h.reserved, 0xff);
            // prpdOnly leaves out the PRPS pattern, so the count drops to 1. A sync waveform
            // raises either count by one further down.
            if (prpdOnly) h.patternCount = (short)1;

            // These defaults, together with the UHF pattern types and dBm unit, apply to every
            // measurement type the switch below does not handle.
            var maxLimits = 0f;
            var minLimits = -75f;

            PatternType prpdType = PatternType.UHF_PRPD;
            PatternType prpsType = PatternType.UHF_PRPS;
            AmplitudeUnit unit = AmplitudeUnit.dBm;

            var mesht = MeasurementType.None;

            // Only pulses accepted by CanUsePulse feed the pulse-built PRPD, the pulse amplitude
            // limits and the PRPS grid.
            var data1 = channel.Where(c => ComplexPulseTools.CanUsePulse(c)).ToArray();

            // Limits come from the matrix when there is one, otherwise from the observed pulse
            // amplitude range; with neither, the limits set before are kept.
            void LimitsFromMatrixOrPulses()
            {
                if (prpd != null)
                {
                    maxLimits = (float)prpd.MaxAmp;
                    minLimits = (float)prpd.MinAmp;
                }
                else if (data1.Length > 0)
                {
                    maxLimits = (float)(data1.Max(i => i.ActualAmplitude));
                    minLimits = (float)(data1.Min(i => i.ActualAmplitude));
                }
            }

            // The matrix's measurement type wins over the channel's when a matrix is in use.
            if (prpd != null) mesht = prpd.MeasurementType;
            else mesht = channel.MeasurementType;
            switch (mesht)
            {
                case MeasurementType.HFCT:
                    {
                        unit = AmplitudeUnit.V;
                        prpdType = PatternType.HF_PRPD;
                        prpsType = PatternType.HF_PRPS;
                        // HFCT starts at ±5 V. These values remain only when there is neither a
                        // matrix nor any usable pulse.
                        minLimits = -5f;
                        maxLimits = 5f;
                        LimitsFromMatrixOrPulses();
                        break;
                    }
                case MeasurementType.ACO_mV:
                    {
                        unit = AmplitudeUnit.mV;
                        prpdType = PatternType.AC_PRPD;
                        prpsType = PatternType.AC_PRPS;
                        LimitsFromMatrixOrPulses();
                        break;
                    }
                case MeasurementType.ACO_dBmkV:
                    {
                        unit = AmplitudeUnit.dBuV;
                        prpdType = PatternType.AC_PRPD;
                        prpsType = PatternType.AC_PRPS;
                        // The dB types use a fixed 0..200 range, and matrix amplitudes are
                        // rescaled into it below.
                        maxLimits = 200;
                        minLimits = 0f;
                        break;
                    }
                case MeasurementType.dBmV:
                    {
                        unit = AmplitudeUnit.dBuV;
                        prpdType = PatternType.AC_PRPD;
                        prpsType = PatternType.AC_PRPS;
                        maxLimits = 200;
                        minLimits = 0f;
                        break;
                    }
            }

            var prpd1 = DatFileUtils.Create<PRPD_PRPS>();
            prpd1.amplitudeUnit = (byte)unit;
            prpd1.bandwidth = 0xff;
            prpd1.channel = (short)channel.Number;
            prpd1.HVEquipmentCode = DatFileUtils.ToASCIIBytes(sys.HVEquipmentCode, prpd1.HVEquipmentCode.Length);
            prpd1.HVEquipmentName = DatFileUtils.ToUnicode(sys.HVEquipmentName, prpd1.HVEquipmentName.Length);
            prpd1.testPositionCode = DatFileUtils.ToASCIIBytes(sys.TestPositionCode, 32);
            prpd1.testPositionName = DatFileUtils.ToUnicode(sys.TestPositionName, 128);
            prpd1.patternGenerationTime = DatFileUtils.ToTORROZOTime(time);
            prpd1.patternType = (byte)prpdType;
            prpd1.dataType = (byte)DataType.INT32;
            prpd1.maxLimit = FloatMarshal.ToBytes(maxLimits);
            prpd1.minLimit = FloatMarshal.ToBytes(minLimits);
            prpd1.signalSource = (byte)InSource.INTERNAL;
            // The grid is 256 by 256 unless the matrix has fewer columns (Mx) or rows (My).
            // Example: a 72-by-256 matrix gives m 72 and n 256.
            prpd1.m = 256;
            prpd1.n = 256;
            if (prpd != null) 
                if (prpd.Mx < prpd1.m) prpd1.m = prpd.Mx;
            if (prpd != null) 
                if (prpd.My < prpd1.n) prpd1.n = prpd.My;
            // The payload is m*n int32 counts of 4 bytes each, following the struct.
            prpd1.dataLength = (prpd1.m * prpd1.n * 4) + Marshal.SizeOf<PRPD_PRPS>();
            DatFileUtils.Fill(prpd1.reserved, 0xff);
            prpd1.lowerFrequency = FloatMarshal.ToBytes(NOFREQ);
            prpd1.higherFrequency = FloatMarshal.ToBytes(NOFREQ);
            
            if (pdexpert != null)
            {
                foreach (var p in pdexpert)
                {
                    prpd1.PDTypeProbability[(byte)(p.Key)] = p.Value;
                }
            }
            DatFileUtils.CheckPrpb(prpd1.PDTypeProbability);

            // The first index is the phase bin (0..m-1) and the second is the amplitude bin
            // (0..n-1).
            int[,] pattern1 = new int[prpd1.m, prpd1.n];

            if (prpd == null)
            {
                foreach (var p in data1)
                {
                    // Phase 0..360 maps to 0..m-1 and is rounded; Math.Round rounds halves to
                    // even. Example: phase 180 with m 256 gives 127.5, which rounds to 128.
                    var x = (int)Math.Round(Scale(p.Phase, 0, 360, 0, prpd1.m - 1));
                    // Amplitude is binned between the pattern's own limits, so values outside them
                    // are clamped by Scale into the first or last bin.
                    var y = (int)Math.Round(Scale(p.ActualAmplitude, FloatMarshal.ToFloat(prpd1.minLimit), FloatMarshal.ToFloat(prpd1.maxLimit), 0, prpd1.n - 1));
                    pattern1[x, y]++;
                }
            }
            else
            {
                if (prpd.Items.Count > 0)
                {
                    foreach (var p in prpd.Items)
                    {
                        // 转换
                        var pos = ComplexPulseTools.ShiftPhase(Scale(p.X, 0, prpd.Mx - 1, 0, 360), prpd.ChannelShift);
                        if (prpd.AdditionalShift.HasValue) pos = ComplexPulseTools.ShiftPhase(pos, prpd.AdditionalShift.Value);
                        if (prpd.ChannelPhase != prpd.ChannelPhaseUser)
                            pos = ComplexPulseTools.ShiftPhase(pos, prpd.ChannelPhase, prpd.ChannelPhaseUser);

                        var x = (int)Math.Round(Scale(pos, 0, 360, 0, prpd1.m - 1));
                        // The row index is first converted to an amplitude in MinAmp..MaxAmp, then
                        // rebinned between the output limits. Example: range 0..100, My 256, Y 255
                        // gives 100; with limits 0..200 and n 256 that is 127.5, which rounds to
                        // 128.
                        var y = (int)Math.Round(Scale(Scale(p.Y, 0, prpd.My - 1,
                            prpd.MinAmp, prpd.MaxAmp), FloatMarshal.ToFloat(prpd1.minLimit), FloatMarshal.ToFloat(prpd1.maxLimit), 0, prpd1.n - 1));
                        // Matrix items carry counts, so each one adds its Count rather than 1.
                        pattern1[x, y] += p.Count;
                    }
                }
            }

            var pattern1arr = new byte[prpd1.m * prpd1.n * 4];

            // BlockCopy copies the int grid row by row in memory order, so the bytes appear with
            // the phase index varying slowest.
            Buffer.BlockCopy(pattern1, 0, pattern1arr, 0, pattern1arr.Length);

            PRPD_PRPS prps = DatFileUtils.Create<PRPD_PRPS>();
            prps.amplitudeUnit = (byte)unit;
            prps.bandwidth = 0xff;
            prps.channel = (short)channel.Number;
            prps.HVEquipmentCode = DatFileUtils.ToASCIIBytes(sys.HVEquipmentCode, prps.HVEquipmentCode.Length);
            prps.HVEquipmentName = DatFileUtils.ToUnicode(sys.HVEquipmentName, prps.HVEquipmentName.Length);
            prps.testPositionCode = DatFileUtils.ToASCIIBytes(sys.TestPositionCode, 32);
            prps.testPositionName = DatFileUtils.ToUnicode(sys.TestPositionName, 128);
            prps.patternGenerationTime = DatFileUtils.ToTORROZOTime(time);
            prps.patternType = (byte)prpsType;
            prps.dataType = (byte)DataType.FLOAT32;
            prps.maxLimit = FloatMarshal.ToBytes(maxLimits);
            prps.minLimit = FloatMarshal.ToBytes(minLimits);
            prps.signalSource = (byte)InSource.INTERNAL;
            prps.m = 256;
            if (prpd != null) 
                if (prpd.Mx < prps.m) prps.m = prpd.Mx;
            // p is the number of periods in the measurement: MeasureLength times the header
            // frequency, rounded. Example: 1 at 50 Hz gives 50.
            prps.p = (int)Math.Round(channel.MeasureLength * FloatMarshal.ToFloat(h.frequency));
            prps.dataLength = (prps.m * prps.p * 4) + Marshal.SizeOf<PRPD_PRPS>();
            DatFileUtils.Fill(prps.reserved, 0xff);
            prps.lowerFrequency = FloatMarshal.ToBytes(NOFREQ);
            prps.higherFrequency = FloatMarshal.ToBytes(NOFREQ);


            if (pdexpert != null)
            {
                foreach (var p in pdexpert)
                {
                    prps.PDTypeProbability[(byte)(p.Key)] = p.Value;
                }
            }

            DatFileUtils.CheckPrpb(prps.PDTypeProbability);
            double period = data.Period;

            // The period count used to clamp pulse arrival times is MeasureLength divided by the
            // period, rounded, and never below 1.
            var pointCount = (int)Math.Max(Math.Round(channel.MeasureLength / period), 1);

            var pattern2 = new float[prps.p, prps.m];

            // NaN marks cells that no pulse reached, so empty cells stay distinct from zero
            // amplitude.
            for (int y = 0; y < prps.p; y++)
                for (int x = 0; x < prps.m; x++)
                    pattern2[y, x] = float.NaN;

            foreach (var p in data1)
            {
                // The period index is clamped to pointCount and the phase bin is truncated, not
                // rounded. A later pulse in the same cell overwrites the earlier amplitude.
                int n = (int)GetPeriod(p, pointCount, period);
                int m = (int)Scale(p.Phase, 0, 360, 0, prps.m - 1);
                // The loop ends at the first pulse whose period index reaches p, so no pulse after
                // it in the sequence is placed.
                if (n >= prps.p) break;
                pattern2[n, m] = (float)p.ActualAmplitude;
            }

            var pattern2arr = new byte[prps.m * prps.p * 4];

            // The float grid is copied in memory order, period by period, each period holding m
            // phase bins.
            Buffer.BlockCopy(pattern2, 0, pattern2arr, 0, pattern2arr.Length);

            USER_DATA userData = new USER_DATA();
            byte[] userDataArr = null;

            // Only the first appendix item of sync-waveform type is used, and only when it is a
            // WaveformAppendixSync.
            var wf = data?.Appendix?.Items.FirstOrDefault(i => i.Type == AppendixType.SyncWaveform);
            if (wf is WaveformAppendixSync app)
            {
                h.patternCount++;
                // The appendix's bytes are zlib-compressed and stored as a byte-type user-data
                // pattern. PayloadSize and dataLength follow the compressed size.
                userDataArr = Compress(app.ToArray());
                userData = DatFileUtils.Create<USER_DATA>();
                userData.amplitudeUnit = (byte)unit;
                userData.bandwidth = 0xff;
                userData.channel = (short)channel.Number;
                userData.HVEquipmentCode = DatFileUtils.ToASCIIBytes(sys.HVEquipmentCode, prps.HVEquipmentCode.Length);
                userData.HVEquipmentName = DatFileUtils.ToUnicode(sys.HVEquipmentName, prps.HVEquipmentName.Length);
                userData.testPositionCode = DatFileUtils.ToASCIIBytes(sys.TestPositionCode, 32);
                userData.testPositionName = DatFileUtils.ToUnicode(sys.TestPositionName, 128);
                userData.patternGenerationTime = DatFileUtils.ToTORROZOTime(time);
                userData.patternType = 0x90;
                userData.dataType = (byte)DataType.BYTE;
                userData.maxLimit = FloatMarshal.ToBytes(maxLimits);
                userData.minLimit = FloatMarshal.ToBytes(minLimits);
                userData.signalSource = (byte)InSource.INTERNAL;
                userData.PayloadSize = userDataArr.Length;
                userData.UserDataType = USER_DATA_Type.CompressedSuncWaveform;
                userData.dataLength = userData.PayloadSize + Marshal.SizeOf<USER_DATA>();
                DatFileUtils.Fill(userData.reserved, 0xff);
                userData.lowerFrequency = FloatMarshal.ToBytes(NOFREQ);
                userData.higherFrequency = FloatMarshal.ToBytes(NOFREQ);
            }

            byte[] Result = null;
            // Layout: header, PRPD struct plus grid, PRPS struct plus grid unless prpdOnly,
            // user-data struct plus compressed bytes if present, END.
            using (MemoryStream Stream = new MemoryStream())
            {
                Result = h.Serialize();
                Stream.Write(Result, 0, Result.Length);
                Result = prpd1.Serialize();
                Stream.Write(Result, 0, Result.Length);
                Stream.Write(pattern1arr, 0, pattern1arr.Length);
                if (!prpdOnly)
                {
                    Result = prps.Serialize();
                    Stream.Write(Result, 0, Result.Length);
                    Stream.Write(pattern2arr, 0, pattern2arr.Length);
                }
                if (userDataArr != null)
                {
                    Result = userData.Serialize();
                    Stream.Write(Result, 0, Result.Length);
                    Stream.Write(userDataArr, 0, userDataArr.Length);
                }
                Result = END().Serialize();
                Stream.Write(Result, 0, Result.Length);
                Result = Stream.ToArray();
            }


            byte[] resultLength = BitConverter.GetBytes(Result.Length);
            Buffer.BlockCopy(resultLength, 0, Result, 0, 4);
            byte[] resultCrc = BitConverter.GetBytes(CRC32.Calculate(Result, Result.Length - 4));
            Buffer.BlockCopy(resultCrc, 0, Result, Result.Length - 4, 4);

            return Result;
        }
        

        /// <summary>
        /// The closing block written after every set of patterns; its reserved bytes are set to
        /// 0xff. Its last four bytes are the ones the converters overwrite with the CRC.
        /// </summary>
        static DatFileEnd END()
        {
            var end = DatFileUtils.Create<DatFileEnd>();
            DatFileUtils.Fill(end.reserved, 0xff);
            return end;
        }
    }
}
