/*
 * Builds binary partial-discharge data files in memory from pulse data read off a device channel.
 * ConvertAC writes a header, four pattern records each followed by its sample block, and an end
 * record. ConvertPRPD writes a header, a 256×256 phase/amplitude count matrix, and a per-period
 * phase/amplitude matrix, then the end record. Both methods assemble the records in a
 * MemoryStream. They then overwrite the first four bytes with the total byte length and the last
 * four bytes with a CRC32 of everything before them. Scale, GetPhase and GetPeriod map raw values
 * into matrix indices, and FloatMarshal turns the float fields into four-byte arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace TORROZO.Conversion.Caldario
{
    public static class DatFileConverter
    {
        /// <summary>
        /// Reinterprets a uint with all 32 bits set as a float, which is a NaN.
        /// FloatMarshal.ToBytes writes it as four 255 bytes to mark an unknown frequency.
        /// </summary>
        static readonly float NOFREQ = BitConverter.ToSingle(BitConverter.GetBytes(uint.MaxValue),0);

        /// <summary>
        /// Maps value linearly from [min, max] onto [minScale, maxScale] and clamps the result to
        /// that range. If max equals min, the division yields NaN or Infinity and the method
        /// returns minScale. For example, phase 180 over 0..360 onto 0..255 gives 127.5, which
        /// callers truncate to 127.
        /// </summary>
        private static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            var result = minScale + (value - min) / (max - min) * (maxScale - minScale);
            if (double.IsNaN(result) || Double.IsInfinity(result))
                return minScale;
            if (result < minScale)
                return minScale;
            if (result > maxScale)
                return maxScale;
            return result;
        }

        /// <summary>
        /// Returns the zero-based period index of a pulse: its arrival time divided by 1000 and
        /// then by the period length, clamped to [0, periodCount]. For example, arrival 45 with
        /// period 0.02 gives 2.25, which the caller truncates to 2.
        /// </summary>
        private static double GetPeriod(JalvaRel.Data.IComplexPulse complexPulse, int periodCount, double periodLenght)
        {
            var pIndex = complexPulse.ActualTimeOfArrival / 1000d / periodLenght;

            if (pIndex < 0)
                pIndex = 0;
            else if (pIndex >= periodCount)
                pIndex = periodCount;

            return pIndex;
        }

        /// <summary>
        /// 检查放电概率
        /// </summary>
        /// <param name="prob"></param>
        public static void CheckPrpb(this byte[] prob)
        {
            // A null or empty array is left alone.
            if (prob == null || prob.Length == 0)
                return;
            // Stops at the first nonzero entry, so any distribution with some weight is left
            // unchanged.
            for (int i = 0; i < prob.Length; i++)
            {
                if (prob[i] > 0)
                {
                    return;
                }
            }
            // When every probability is zero, all weight goes to the first discharge type, so the
            // file never carries an all-zero distribution.
            prob[0] = 100;
        }

        /// <summary>
        /// Assembles a four-pattern file for one channel: statistics, phase points, fly-time points
        /// and a downsampled waveform taken from the acoustic device channel with the same number.
        /// It returns the whole file with the length and CRC already written.
        /// </summary>
        public static byte[] ConvertAC(JalvaRel.Data.IPdDevice<JalvaRel.Data.IComplexPulse> data, JalvaRel.Data.PdChannel<JalvaRel.Data.IComplexPulse> channel, JalvaRel.Data.AcousticDevice acDEvice, UserCodeICU sys, LogicalNode ln, DateTime time,
            Dictionary<PDType, byte> pdexpert, float peak, float rms, float f1, float f2, Weather weather = Weather.Default, sbyte hum = 50, float tem = 25f, int downsample = 4)
        {
            var header = DatFileUtils.Create<DatfileHeader>();
            header.deviceFirmwareVersion = DatFileUtils.Get4DigitVersion(sys.DeviceFirmwareVersion);
            header.deviceManufacturer = DatFileUtils.ToUnicode(sys.DeviceManufacturer, 32);
            header.deviceModel = DatFileUtils.ToUnicode(sys.DeviceModel, 32);
            header.deviceSerialNo = DatFileUtils.ToUnicode(sys.DeviceSerialNo, 32);
            header.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            // The frequency is the reciprocal of the device period, so a period of 0.02 is stored
            // as 50.
            header.frequency = FloatMarshal.ToBytes((float)(1d / data.Period));
            header.humidity = (byte)hum;
            header.temperature = FloatMarshal.ToBytes(tem);
            // Must match the four pattern records written into the stream below.
            header.patternCount = 4;
            header.standardVersion = DatFileUtils.Get4DigitVersion(sys.StandardVersion);
            header.substationCode = DatFileUtils.ToASCIIBytes(sys.SubstationCode, 32);
            header.substationName = DatFileUtils.ToUnicode(sys.SubstationName, 128);
            header.weather = (byte)weather;

            DatFileUtils.Fill(header.reserved, 255);

            var featureUHFPRPD = DatFileUtils.Create<ACFeaturePattern>();
            featureUHFPRPD.amplitudeUnit = (byte)AmplitudeUnit.dB;
            featureUHFPRPD.channel = (short)channel.Number;
            featureUHFPRPD.HVEquipmentCode = DatFileUtils.ToASCIIBytes(ln.HVEquipmentCode, 32);
            featureUHFPRPD.HVEquipmentName = DatFileUtils.ToUnicode(ln.HVEquipmentName, 128);
            featureUHFPRPD.testPositionCode = DatFileUtils.ToASCIIBytes(ln.TestPositionCode, 32);
            featureUHFPRPD.testPositionName = DatFileUtils.ToUnicode(ln.TestPositionName, 128);
            featureUHFPRPD.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            featureUHFPRPD.frequency = FloatMarshal.ToBytes((float)(1d / data.Period));
            featureUHFPRPD.patternType = (byte)PatternType.Ultra_Phase_Statistic;
            featureUHFPRPD.dataType = (byte)DataType.双精度浮点型;
            featureUHFPRPD.maxLimit = FloatMarshal.ToBytes(5000);
            featureUHFPRPD.minLimit = FloatMarshal.ToBytes(-5000);
            featureUHFPRPD.signalSource = (byte)SignalSource.NoiseSensorReceive;
            featureUHFPRPD.n = 4;
            featureUHFPRPD.sensorType = (byte)SensorType.UltraHighFrequencySensor;
            featureUHFPRPD.dataLength = Marshal.SizeOf(typeof(ACFeaturePattern));

            // The statistics are multiplied by 1000 before storage, the same factor applied to the
            // phase-point amplitudes and fly-time values later on.
            featureUHFPRPD.signalPeak = FloatMarshal.ToBytes(peak * 1000);
            featureUHFPRPD.signalRMS = FloatMarshal.ToBytes(rms * 1000);
            featureUHFPRPD.signalF1 = FloatMarshal.ToBytes(f1 * 1000);
            featureUHFPRPD.signalF2 = FloatMarshal.ToBytes(f2 * 1000);

            DatFileUtils.Fill(featureUHFPRPD.reserved, 255);

            if (pdexpert != null)
            {
                foreach (var item in pdexpert)
                {
                    // Each key is cast to a byte and used as an index into the probability array.
                    // Keys that are not in the dictionary keep the value Create gave them, and
                    // CheckPrpb then guarantees at least one nonzero entry.
                    featureUHFPRPD.PDTypeProbability[(byte)item.Key] = item.Value;
                }
            }
            featureUHFPRPD.PDTypeProbability.CheckPrpb();

            var featureUHFPH = DatFileUtils.Create<ACPhasePattern>();
            featureUHFPH.amplitudeUnit = (byte)AmplitudeUnit.dB;
            featureUHFPH.channel = (short)channel.Number;
            featureUHFPH.HVEquipmentCode = DatFileUtils.ToASCIIBytes(ln.HVEquipmentCode, 32);
            featureUHFPH.HVEquipmentName = DatFileUtils.ToUnicode(ln.HVEquipmentName, 128);
            featureUHFPH.testPositionCode = DatFileUtils.ToASCIIBytes(ln.TestPositionCode, 32);
            featureUHFPH.testPositionName = DatFileUtils.ToUnicode(ln.TestPositionName, 128);
            featureUHFPH.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            featureUHFPH.patternType = (byte)PatternType.Ultra_Phase;
            featureUHFPH.dataType = (byte)DataType.双精度浮点型;
            featureUHFPH.maxLimit = FloatMarshal.ToBytes(5000);
            featureUHFPH.minLimit = FloatMarshal.ToBytes(-5000);
            featureUHFPH.signalSource = (byte)SignalSource.NoiseSensorReceive;
            featureUHFPH.n = channel.Count;
            featureUHFPH.sensorType = (byte)SensorType.UltraHighFrequencySensor;
            // The record size plus n pairs of four-byte floats, one phase and one amplitude per
            // pulse.
            featureUHFPH.dataLength = Marshal.SizeOf(typeof(ACPhasePattern)) + 2 * featureUHFPH.n * 4;

            DatFileUtils.Fill(featureUHFPH.reserved, 255);
            if (pdexpert != null)
            {
                foreach (var item in pdexpert)
                {
                    featureUHFPH.PDTypeProbability[(byte)item.Key] = item.Value;
                }
            }
            featureUHFPH.PDTypeProbability.CheckPrpb();
            byte[] featureUHFFLY = null;
            using (var msF = new System.IO.MemoryStream())
            {
                // Writes one (phase, amplitude × 1000) float pair for each pulse in the channel,
                // in enumeration order. No usability filter is applied here, unlike in
                // ConvertPRPD.
                foreach (var item in channel)
                {
                    msF.Write(BitConverter.GetBytes((float)item.Phase), 0, 4);
                    msF.Write(BitConverter.GetBytes((float)item.ActualAmplitude * 1000f), 0, 4);
                }
                featureUHFFLY = msF.ToArray();
            }
            var flyMatrix = new JalvaRel.Data.FlyTimeMatrix();
            // The fly-time matrix is filled from every pulse of the channel. Its MinX/MaxX and
            // MinY/MaxY bounds are used below to turn cell indices back into values.
            flyMatrix.Append(channel);


            var featureUHFFly = DatFileUtils.Create<ACFlyPattern>();
            featureUHFFly.amplitudeUnit = (byte)AmplitudeUnit.dB;
            featureUHFFly.channel = (short)channel.Number;
            featureUHFFly.HVEquipmentCode = DatFileUtils.ToASCIIBytes(ln.HVEquipmentCode, 32);
            featureUHFFly.HVEquipmentName = DatFileUtils.ToUnicode(ln.HVEquipmentName, 128);
            featureUHFFly.testPositionCode = DatFileUtils.ToASCIIBytes(ln.TestPositionCode, 32);
            featureUHFFly.testPositionName = DatFileUtils.ToUnicode(ln.TestPositionName, 128);
            featureUHFFly.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            featureUHFFly.patternType = (byte)PatternType.Ultra_Fly;
            featureUHFFly.dataType = (byte)DataType.双精度浮点型;
            featureUHFFly.maxLimit = FloatMarshal.ToBytes(5000);
            featureUHFFly.minLimit = FloatMarshal.ToBytes(-5000);
            featureUHFFly.signalSource = (byte)SignalSource.NoiseSensorReceive;
            featureUHFFly.n = channel.Count;
            featureUHFFly.sensorType = (byte)SensorType.UltraHighFrequencySensor;
            featureUHFFly.dataLength = Marshal.SizeOf(typeof(ACPhasePattern)) + 2 * featureUHFPH.n * 4;

            featureUHFFly.intervalUnit = (byte)IntervalUnit.s;

            DatFileUtils.Fill(featureUHFFly.reserved, 255);
            if (pdexpert != null)
            {
                foreach (var item in pdexpert)
                {
                    featureUHFFly.PDTypeProbability[(byte)item.Key] = item.Value;
                }
            }
            featureUHFFly.PDTypeProbability.CheckPrpb();
            int flyCount = 0;
            byte[] flyData = null;
            using (var msX = new System.IO.MemoryStream())
            {
                var my = flyMatrix.Matrix.GetLength(0);
                var mx = flyMatrix.Matrix.GetLength(1);
                for (int y = 0; y < my; y++)
                {
                    // The row index is mapped onto MinX..MaxX: with 10 rows, row 0 becomes MinX
                    // and row 9 becomes MaxX. With a single row, Scale divides by zero and returns
                    // MinX.
                    var yScale = (float)Scale(y, 0, my - 1, flyMatrix.MinX, flyMatrix.MaxX);
                    for (int x = 0; x < mx; x++)
                    {
                        // The column index is mapped onto MinY..MaxY and multiplied by 1000, the
                        // same factor used for amplitudes elsewhere.
                        var xScale = (float)(Scale(x, 0, mx - 1, flyMatrix.MinY, flyMatrix.MaxY) * 1000d);
                        if (flyMatrix.Matrix[y, x] > 0)
                        {
                            // A cell holding a count of k writes the same value pair k times, so
                            // the output lists one point per counted event rather than a
                            // histogram.
                            for (int i = 0; i < flyMatrix.Matrix[y, x]; i++)
                            {
                                msX.Write(BitConverter.GetBytes(yScale), 0, 4);
                                msX.Write(BitConverter.GetBytes(xScale), 0, 4);
                                flyCount += 1;
                            }
                        }
                    }
                }
                flyData = msX.ToArray();
            }
            // The length and count are reset from the bytes actually produced, replacing the
            // estimates set earlier.
            featureUHFFly.dataLength = Marshal.SizeOf(typeof(ACPhasePattern)) + flyData.Length;
            featureUHFFly.n = flyCount;

            // FirstOrDefault returns null when no acoustic channel has this number; the waveform
            // then carries no points.
            var waveFUHF = acDEvice.FirstOrDefault(d => d.Number == channel.Number);



            var wf = DatFileUtils.Create<ACWaveform>();
            wf.amplitudeUnit = (byte)AmplitudeUnit.dB;
            wf.channel = (short)channel.Number;
            wf.HVEquipmentCode = DatFileUtils.ToASCIIBytes(ln.HVEquipmentCode, 32);
            wf.HVEquipmentName = DatFileUtils.ToUnicode(ln.HVEquipmentName, 128);
            wf.testPositionCode = DatFileUtils.ToASCIIBytes(ln.TestPositionCode, 32);
            wf.testPositionName = DatFileUtils.ToUnicode(ln.TestPositionName, 128);
            wf.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            wf.patternType = (byte)PatternType.Ultra_Wave;
            wf.dataType = (byte)DataType.双精度浮点型;
            wf.maxLimit = FloatMarshal.ToBytes(5000);
            wf.minLimit = FloatMarshal.ToBytes(-5000);
            wf.signalSource = (byte)SignalSource.NoiseSensorReceive;
            // Provisional count; it is replaced below once downsampling has chosen the points.
            wf.n = waveFUHF?.Points.Count ?? 0;
            wf.sensorType = (byte)SensorType.UltraHighFrequencySensor;
            wf.dataLength = Marshal.SizeOf(typeof(ACWaveform)) + wf.n * 4;

            DatFileUtils.Fill(wf.reserved, 255);
            // The stored sample rate is divided by the same factor as the points. For example,
            // 1,000,000 with downsample 4 becomes 250,000.
            if (waveFUHF != null)
                wf.sampleRate = waveFUHF.SamplingRate / downsample;

            if (pdexpert != null)
            {
                foreach (var item in pdexpert)
                {
                    wf.PDTypeProbability[(byte)item.Key] = item.Value;
                }
            }
            wf.PDTypeProbability.CheckPrpb();
            var wfList = new List<float>();

            // Keeps every downsample-th point starting at index 0. With 1000 points and downsample
            // 4, indices 0, 4, …, 996 are kept, giving 250 amplitudes. With no matching acoustic
            // channel, the loop does not run.
            for (int i = 0; i < (waveFUHF?.Points.Count ?? 0); i += downsample)
            {
                wfList.Add(waveFUHF.Points[i].Amplitude);
            }
            wf.n = wfList.Count;
            wf.dataLength = Marshal.SizeOf(typeof(ACWaveform)) + wf.n * 4;
            var sp = wfList.ToArray();
            var spd = new byte[sp.Length * 4];
            // Copies the float array byte for byte, so the samples are stored in the machine's
            // native byte order.
            Buffer.BlockCopy(sp, 0, spd, 0, spd.Length);

            byte[] outbts = null;
            using (var ms = new System.IO.MemoryStream())
            {
                // The write order defines the file layout: header, statistics record, phase record
                // plus its points, fly record plus its points, waveform record plus its samples,
                // then the end record.
                outbts = JalvaRel.Data.Extensions.Serialize(header);
                ms.Write(outbts, 0, outbts.Length);
                outbts = JalvaRel.Data.Extensions.Serialize(featureUHFPRPD);
                ms.Write(outbts, 0, outbts.Length);
                outbts = JalvaRel.Data.Extensions.Serialize(featureUHFPH);
                ms.Write(outbts, 0, outbts.Length);
                ms.Write(featureUHFFLY, 0, featureUHFFLY.Length);
                outbts = JalvaRel.Data.Extensions.Serialize(featureUHFFly);
                ms.Write(outbts, 0, outbts.Length);
                ms.Write(flyData, 0, flyData.Length);
                outbts = JalvaRel.Data.Extensions.Serialize(wf);
                ms.Write(outbts, 0, outbts.Length);
                ms.Write(spd, 0, spd.Length);
                outbts = JalvaRel.Data.Extensions.Serialize(END());
                ms.Write(outbts, 0, outbts.Length);
                outbts = ms.ToArray();
            }
            // The first four bytes of the serialized header are overwritten with the total file
            // length.
            Buffer.BlockCopy(BitConverter.GetBytes(outbts.Length), 0, outbts, 0, 4);
            // The CRC32 covers every byte except the last four, and is then written into those
            // last four bytes of the end record.
            Buffer.BlockCopy(BitConverter.GetBytes(Utils.CRC32.Calculate(outbts, outbts.Length - 4)), 0, outbts, outbts.Length - 4, 4);
            return outbts;
        }


        /// <summary>
        /// Adds phaseShift and wraps the result into [0, 360). For example, 350 + 30 becomes 20,
        /// and 10 − 30 becomes 340. A null or zero shift returns the phase untouched, without
        /// wrapping.
        /// </summary>
        private static double GetPhase(double phase, int? phaseShift)
        {
            if (phaseShift != null && phaseShift != 0)
            {
                var p = (phase + phaseShift.Value) % 360;
                if (p < 0)
                    p += 360;
                return p;
            }
            return phase;
        }

        /// <summary>
        /// Builds a two-pattern file for one channel: a PRPD count matrix and a per-period PRPS
        /// amplitude matrix. The header, length and CRC are handled as in ConvertAC.
        /// </summary>
        public static byte[] ConvertPRPD(JalvaRel.Data.IPdDevice<JalvaRel.Data.IComplexPulse> data, JalvaRel.Data.PdChannel<JalvaRel.Data.IComplexPulse> channel, UserCodeICU sys, LogicalNode ln, DateTime time, Dictionary<PDType, byte> pdexpert, Weather weather = Weather.Default, byte hum = 50, float tem = 25f, int? phaseShift = null)
        {

            var header = DatFileUtils.Create<DatfileHeader>();
            header.deviceFirmwareVersion = DatFileUtils.Get4DigitVersion(sys.DeviceFirmwareVersion);
            header.deviceManufacturer = DatFileUtils.ToUnicode(sys.DeviceManufacturer, 32);
            header.deviceModel = DatFileUtils.ToUnicode(sys.DeviceModel, 32);
            header.deviceSerialNo = DatFileUtils.ToUnicode(sys.DeviceSerialNo, 32);
            header.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            header.frequency = FloatMarshal.ToBytes((float)(1d / data.Period));
            header.humidity = (byte)hum;
            header.temperature = FloatMarshal.ToBytes(tem);
            header.patternCount = 2;
            header.standardVersion = DatFileUtils.Get4DigitVersion(sys.StandardVersion);
            header.substationCode = DatFileUtils.ToASCIIBytes(sys.SubstationCode, 32);
            header.substationName = DatFileUtils.ToUnicode(sys.SubstationName, 128);
            header.weather = (byte)weather;

            DatFileUtils.Fill(header.reserved, 255);


            // Picks the first enabled pre-accumulated matrix for this channel that has items. When
            // there is none, the PRPD counts are built from the individual pulses instead.
            var tm = data.Matrix?.FirstOrDefault(i => i.Channel == channel.Number && i.Items.Count > 0 && i.IsEnabled);


            float minAmp = -75;
            float maxAmp = 0;
            var fileType = PatternType.UHF_PRPD;
            var fileType2 = PatternType.UHF_PRPS;
            AmplitudeUnit unit = AmplitudeUnit.dBm;
            // UHF data is placed on a −75..0 dBm scale by default. An HF matrix or HF channel
            // switches to volts on a −5..5 scale, and that range also drives the amplitude binning
            // below.
            if ((tm != null && tm.IsHf) || channel.IsHF)
            {
                unit = AmplitudeUnit.V;
                fileType = PatternType.HF_PRPD;
                fileType2 = PatternType.HF_PRPS;
                maxAmp = 5;
                minAmp = -5;
            }

            var uhfPattern = DatFileUtils.Create<PRPD_PRPS>();
            uhfPattern.amplitudeUnit = (byte)unit;
            uhfPattern.bandwidth = (byte)FlyScanType.全相位未知;
            uhfPattern.channel = (short)channel.Number;
            uhfPattern.HVEquipmentCode = DatFileUtils.ToASCIIBytes(ln.HVEquipmentCode, 32);
            uhfPattern.HVEquipmentName = DatFileUtils.ToUnicode(ln.HVEquipmentName, 128);
            uhfPattern.testPositionCode = DatFileUtils.ToASCIIBytes(ln.TestPositionCode, 32);
            uhfPattern.testPositionName = DatFileUtils.ToUnicode(ln.TestPositionName, 128);
            uhfPattern.patternGenerationTime = DatFileUtils.ToTORROZOTime(time);
            uhfPattern.patternType = (byte)fileType;
            uhfPattern.dataType = (byte)DataType.单精度浮点型;
            uhfPattern.maxLimit = FloatMarshal.ToBytes(maxAmp);
            uhfPattern.minLimit = FloatMarshal.ToBytes(minAmp);
            uhfPattern.signalSource = (byte)SignalSource.NoiseSensorReceive;
            uhfPattern.m = 256;
            uhfPattern.n = 256;
            // 256 × 256 four-byte cells plus the size of the record itself.
            uhfPattern.dataLength = uhfPattern.m * uhfPattern.n * 4 + Marshal.SizeOf(typeof(PRPD_PRPS));
            DatFileUtils.Fill(uhfPattern.reserved, 255);

            // Both frequency bounds are written as the all-bits-set NaN pattern.
            uhfPattern.lowerFrequency = FloatMarshal.ToBytes(NOFREQ);
            uhfPattern.higherFrequency = FloatMarshal.ToBytes(NOFREQ);

            if (pdexpert != null)
            {
                foreach (var item in pdexpert)
                {
                    uhfPattern.PDTypeProbability[(byte)item.Key] = item.Value;
                }
            }
            uhfPattern.PDTypeProbability.CheckPrpb();

            var pUHFMatrix = new int[uhfPattern.m, uhfPattern.n];
            // Only pulses accepted by CanUsePulse feed either matrix.
            var pulsesUHF = channel.Where(c => JalvaRel.Data.ComplexPulseTools.CanUsePulse(c)).ToArray();
            if (tm == null)
            {
                foreach (var complexPulse in pulsesUHF)
                {
                    // Rows are phase bins and columns are amplitude bins. For example, −37.5 dBm
                    // on the −75..0 scale lands at column 127. Amplitudes outside the limits are
                    // clamped into the first or last column.
                    var yUHF = (int)Scale(GetPhase(complexPulse.Phase, phaseShift), 0, 360, 0, uhfPattern.m - 1);
                    var xUHF = (int)Scale(complexPulse.ActualAmplitude, FloatMarshal.ToFloat(uhfPattern.minLimit), FloatMarshal.ToFloat(uhfPattern.maxLimit),
                        0, uhfPattern.n - 1);
                    pUHFMatrix[yUHF, xUHF] += 1;
                }
            }
            else
            {
                if (tm.Items.Count > 0)
                {
                    foreach (var item in tm.Items)
                    {
                        // The matrix X index is mapped to 0..360 degrees and then shifted by the
                        // channel shift. It is shifted again by the additional shift when one is
                        // set, and from ChannelPhase to ChannelPhaseUser when the two differ. Only
                        // after all of that is the caller's phaseShift applied.
                        var p = JalvaRel.Data.ComplexPulseTools.ShiftPhase(Scale(item.X, 0, tm.Mx - 1, 0, 360), tm.ChannelShift);
                        if (tm.AdditionalShift != null)
                        {
                            p = JalvaRel.Data.ComplexPulseTools.ShiftPhase(p, tm.AdditionalShift.Value);
                        }
                        if (tm.ChannelPhase != tm.ChannelPhaseUser)
                        {
                            p = JalvaRel.Data.ComplexPulseTools.ShiftPhase(p, tm.ChannelPhase, tm.ChannelPhaseUser);
                        }

                        p = GetPhase(p, phaseShift);

                        var yUHF = (int)Scale(p, 0, 360, 0, uhfPattern.m - 1);
                        // Item Y is first mapped to the matrix's own MinAmp..MaxAmp, then rebinned
                        // onto this pattern's amplitude limits. Each item adds its whole Count to
                        // the cell.
                        var xUHF = (int)Scale(Scale(item.Y, 0, tm.My - 1, tm.MinAmp, tm.MaxAmp), FloatMarshal.ToFloat(uhfPattern.minLimit), FloatMarshal.ToFloat(uhfPattern.maxLimit),
                        0, uhfPattern.n - 1);
                        pUHFMatrix[yUHF, xUHF] += item.Count;
                    }
                }
            }
            byte[] sDataUHF = new byte[uhfPattern.m * uhfPattern.n * 4];
            // The 2-D int array is copied in row-major order, so all amplitude bins for phase bin
            // 0 come first.
            Buffer.BlockCopy(pUHFMatrix, 0, sDataUHF, 0, sDataUHF.Length);

            var uhfPatternPS = DatFileUtils.Create<PRPD_PRPS>();
            uhfPatternPS.amplitudeUnit = (byte)unit;
            uhfPatternPS.bandwidth = (byte)FlyScanType.全相位未知;
            uhfPatternPS.channel = (short)channel.Number;
            uhfPatternPS.HVEquipmentCode = DatFileUtils.ToASCIIBytes(ln.HVEquipmentCode, 32);
            uhfPatternPS.HVEquipmentName = DatFileUtils.ToUnicode(ln.HVEquipmentName, 128);
            uhfPatternPS.testPositionCode = DatFileUtils.ToASCIIBytes(ln.TestPositionCode, 32);
            uhfPatternPS.testPositionName = DatFileUtils.ToUnicode(ln.TestPositionName, 128);
            uhfPatternPS.patternGenerationTime = DatFileUtils.ToTORROZOTime(time);
            uhfPatternPS.patternType = (byte)fileType2;
            uhfPatternPS.dataType = (byte)DataType.双精度浮点型;
            uhfPatternPS.maxLimit = FloatMarshal.ToBytes(maxAmp);
            uhfPatternPS.minLimit = FloatMarshal.ToBytes(minAmp);
            uhfPatternPS.signalSource = (byte)SignalSource.NoiseSensorReceive;
            uhfPatternPS.m = 256;
            // The number of period rows is the measure length times the frequency. For example, a
            // length of 1 at 50 gives 50 rows.
            uhfPatternPS.p = (int)(channel.MeasureLength * FloatMarshal.ToFloat(header.frequency));
            uhfPatternPS.dataLength = uhfPattern.m * uhfPatternPS.p * 4 + Marshal.SizeOf(typeof(PRPD_PRPS));
            DatFileUtils.Fill(uhfPatternPS.reserved, 255);

            uhfPatternPS.lowerFrequency = FloatMarshal.ToBytes(NOFREQ);
            uhfPatternPS.higherFrequency = FloatMarshal.ToBytes(NOFREQ);

            if (pdexpert != null)
            {
                foreach (var item in pdexpert)
                {
                    uhfPatternPS.PDTypeProbability[(byte)item.Key] = item.Value;
                }
            }
            uhfPatternPS.PDTypeProbability.CheckPrpb();

            double p1 = data.Period;
            // Rounded number of periods in the measurement, never less than 1. It caps the period
            // index that GetPeriod returns.
            int periodCount = (int)Math.Max(Math.Round(channel.MeasureLength / p1), 1d);

            var pUHFMatrixPS = new float[uhfPatternPS.p, uhfPatternPS.m];

            // Cells start at minAmp unless the channel is HF and the matrix is absent or also HF.
            // In that case, empty cells stay 0.
            if ((tm != null && !tm.IsHf) || !channel.IsHF)
            {
                for (int x = 0; x < uhfPatternPS.p; x++)
                {
                    for (int y = 0; y < uhfPatternPS.m; y++)
                    {
                        pUHFMatrixPS[x, y] = minAmp;
                    }
                }
            }

            foreach (var complexPulse in pulsesUHF)
            {
                // The period index is truncated to an integer row. The phase is binned across 256
                // columns exactly as in the PRPD pattern.
                var p = (int)GetPeriod(complexPulse, periodCount, p1);
                var yUHF = (int)Scale(GetPhase(complexPulse.Phase, phaseShift), 0, 360, 0, uhfPatternPS.m - 1);
                // The loop ends at the first pulse whose period index reaches the row count, so no
                // later pulse in the array is written.
                if (p >= uhfPatternPS.p)
                {
                    break;
                }
                // Each cell holds one amplitude, and a later pulse in the same period and phase
                // bin overwrites an earlier one.
                pUHFMatrixPS[p, yUHF] = (float)complexPulse.ActualAmplitude;
            }

            byte[] sDataUHFPS = new byte[uhfPatternPS.m * uhfPatternPS.p * 4];
            Buffer.BlockCopy(pUHFMatrixPS, 0, sDataUHFPS, 0, sDataUHFPS.Length);

            byte[] outbts = null;
            using (var ms = new System.IO.MemoryStream())
            {
                outbts = JalvaRel.Data.Extensions.Serialize(header);
                ms.Write(outbts, 0, outbts.Length);
                outbts = JalvaRel.Data.Extensions.Serialize(uhfPattern);
                ms.Write(outbts, 0, outbts.Length);
                ms.Write(sDataUHF, 0, sDataUHF.Length);

                outbts = JalvaRel.Data.Extensions.Serialize(uhfPatternPS);
                ms.Write(outbts, 0, outbts.Length);
                ms.Write(sDataUHFPS, 0, sDataUHFPS.Length);


                outbts = JalvaRel.Data.Extensions.Serialize(END());
                ms.Write(outbts, 0, outbts.Length);
                outbts = ms.ToArray();
            }
            Buffer.BlockCopy(BitConverter.GetBytes(outbts.Length), 0, outbts, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(Utils.CRC32.Calculate(outbts, outbts.Length - 4)), 0, outbts, outbts.Length - 4, 4);
            return outbts;
        }

        /// <summary>
        /// The end record has its reserved bytes set to 255. Its last four bytes are overwritten
        /// with the CRC after serialization.
        /// </summary>
        private static DatFileEnd END()
        {
            var df = DatFileUtils.Create<DatFileEnd>();
            DatFileUtils.Fill(df.reserved, 255);
            return df;
        }
    }

    /// <summary>
    /// Converts between floats and their four-byte field representation.
    /// </summary>
    public static class FloatMarshal
    {
        public static byte[] ToBytes(this float value)
        {
            // NaN always becomes four 255 bytes, whatever NaN bit pattern came in.
            if (float.IsNaN(value))
                return new byte[] { 255, 255, 255, 255 };
            return BitConverter.GetBytes(value);
        }

        public static float ToFloat(this byte[] data)
        {
            // Reads the first four bytes in the machine's native byte order.
            return BitConverter.ToSingle(data, 0);
        }
    }
}
