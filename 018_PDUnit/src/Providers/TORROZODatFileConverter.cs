/*
 * Turns a measurement task's recorded files into binary dat-file images, one per file that can be
 * converted. Convert walks the task files, reads each file's matrix collection, links the latest
 * earlier noise file, and picks a builder by file extension: ConvertTEV, ConvertPRPD or ConvertAC.
 * Each builder runs on the thread pool and receives the expert probabilities from
 * GetPdExpertResult, which it copies into every pattern block. It writes a header, its pattern
 * blocks with their payloads and an END block to a MemoryStream. It then writes the total length
 * into the first four bytes and a CRC32 of everything before the last four bytes into those last
 * four bytes.
 */
using JalvaRel.Data;
using Newtonsoft.Json;
using OxyPlot;
using PDUnit.DataModel;
using TORROZO.Conversion;
using TORROZO.Conversion.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PDUnit.Providers
{
    /// <summary>
    /// The DatFile converter.
    /// </summary>
    public class TORROZODatFileConverter
    {
        /// <summary>
        /// The manufacturer.
        /// </summary>
        const String MAN = "TORROZO";

        /// <summary>
        /// The model.
        /// </summary>
        const String MOD = "PD74i";

        /// <summary>
        /// The version.
        /// </summary>
        const String VER = "1.0.0.0";

        /// <summary>
        /// Converts the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="noiseFiles">The noise files.</param>
        /// <param name="usedNoise">The noise files that were linked.</param>
        /// <param name="provider">The PD expert provider.</param>
        /// <param name="isUnlimitedPrps">Whether the PRPS length is unlimited.</param>
        /// <returns>The converted files.</returns>
        public static async Task<List<DatFile>> Convert(MeasurementTask task, List<DatFile> noiseFiles, List<DatFile> usedNoise, PdExpertResultProvider provider, bool isUnlimitedPrps)
        {
            // Files that are skipped or whose extension is not handled add nothing, so the result
            // can be shorter than task.Files; the order of task.Files is kept.
            var result = new List<DatFile>();

            foreach (var file in task.Files)
            {
                // A path that no longer exists is skipped without an error.
                if (!File.Exists(file)) continue;

                var entry = new StorageEntry(null, file, StorageEntryType.File);
                // A null matrix collection skips the file, and so does an empty one (checked
                // below).
                var mc = await entry.TryGetMatrix(3);
                if (mc == null)
                    continue;

                // The first matrix becomes the primary Matrix used for frequency, axes and items,
                // while the whole collection is kept as MatrixSource, which GetPdExpertResult
                // attaches to the device it hands to the provider.
                var m = mc.FirstOrDefault();
                if (m == null)
                    continue;

                var prpdsrc = new PrpdSource()
                {
                    Matrix = m,
                    MatrixSource = mc
                };

                // Picks the newest noise file strictly older than this entry: with noise times
                // 10:00 and 10:05 and an entry at 10:03, the 10:00 file is chosen; a noise file
                // with exactly the entry's time is not eligible, and with none eligible the noise
                // name passed on is null.
                var noiseFile = noiseFiles.Where(n => n.Time < entry.Time).OrderByDescending(i => i.Time).FirstOrDefault();
                // usedNoise belongs to the caller and collects each linked noise file once, even
                // when several measurements share it; it is added before conversion, so it stays
                // listed even if the conversion below returns null.
                if (noiseFile != null && !usedNoise.Contains(noiseFile)) usedNoise.Add(noiseFile);

                // Returns null for an extension that no builder handles, which is dropped here.
                var df = await Convert(file, task, entry, prpdsrc, noiseFile?.Name, provider, isUnlimitedPrps);
                if (df != null) result.Add(df);
            }

            return result;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>A string.</returns>
        private static String GetName(DateTime value)
        {
            // Builds the file name from the entry time as a four-digit year, two-digit month, day,
            // hour, minute and second, and three-digit milliseconds, giving 17 digits plus ".dat";
            // a time of day 9:05:03.042 ends the digits with 090503042, and two entries in the
            // same millisecond get the same name.
            return String.Format("{0:d4}{1:d2}{2:d2}{3:d2}{4:d2}{5:d2}{6:d3}",
                value.Year,
                value.Month,
                value.Day,
                value.Hour,
                value.Minute,
                value.Second,
                value.Millisecond) + ".dat";
        }

        /// <summary>
        /// Maps a defect id to a pattern type; any id not listed maps to PD_TYPE_606, so several
        /// unknown ids fall into one group in GetPdExpertResult.
        /// </summary>
        public static TORROZO.Conversion.PDType GetPDType(int id)
        {
            switch(id)
            {
                case 2007: return PDType.PD_TYPE_602;
                case 2008: return PDType.PD_TYPE_603;
                case 8: return PDType.PD_TYPE_604;
                case 2011: return PDType.PD_TYPE_600;
                case 9: return PDType.PD_TYPE_605;
                default: return PDType.PD_TYPE_606;
            }
        }

        /// <summary>
        /// Produces a map from pattern type to a reliability byte for the matrix; any exception
        /// thrown while processing, a null provider included, yields an empty map, so conversion
        /// still goes ahead without probabilities.
        /// </summary>
        private static async Task<Dictionary<TORROZO.Conversion.PDType, byte>> GetPdExpertResult(PrpdSource source, PdExpertResultProvider provider)
        {
            try
            {
                var result = new Dictionary<TORROZO.Conversion.PDType, byte>();

                // Expert probabilities are computed only for UHF matrices; every other type
                // gets an empty map, and the pattern probability arrays then keep their defaults.
                if (source?.Matrix == null || source.Matrix.MeasurementType != MeasurementType.UHF)
                    return new Dictionary<TORROZO.Conversion.PDType, byte>();

                // Wraps the matrix collection in a one-channel collection, channel 0 enabled,
                // which is the input form ProcessAsync takes.
                var device = new JalvaRel.Data.PdChannelCollection<JalvaRel.Data.IComplexPulse>();
                device.Add(0, new JalvaRel.Data.PdChannel<JalvaRel.Data.IComplexPulse>(0, device) { IsEnabled = true });
                device.Matrix = source.MatrixSource;
                var infos = await provider.ProcessAsync(device, null);
                // Results are grouped by the PD type their defect id maps to, and the reliability
                // of the first result in each group is used; the byte cast truncates any fraction.
                var groups = infos.GroupBy(i => GetPDType(i.Source.Defect.Id));
                foreach (var g in groups)
                {
                    // The first item in each group keeps the order the provider returned, so when
                    // two defect ids map to the same type only the first one's reliability is
                    // stored; group keys are distinct, so Add never meets a duplicate key.
                    var first = g.First();
                    result.Add(g.Key, (byte)first.Source.Reliability);
                }
                return result;
            }
            catch
            {
                return new Dictionary<TORROZO.Conversion.PDType, byte>();
            }
        }

        private static async Task<DatFile> Convert(String file, MeasurementTask task, StorageEntry entry, PrpdSource source, String noise, PdExpertResultProvider provider, bool isUnlimitedPrps)
        {
            // The expert result is computed before the extension is checked, so the provider runs
            // even for a file that ends up returning null.
            var expert = await GetPdExpertResult(source, provider);

            // The extension is compared without its dot and with case kept, so an upper-case
            // extension falls to the default branch.
            switch (Path.GetExtension(file).Replace(".", String.Empty))
            {
                case "mste":
                    {
                        // The builder reads the recording synchronously, so it runs on the thread
                        // pool; the signal source is Noise only when the task itself is a noise
                        // task.
                        byte[] data = await Task.Run(() => ConvertTEV(file, task, source, entry.Time,
                                                                      expert, task.Type == TaskType.Noise
                                                                                         ? SignalSource.Noise
                                                                                         : SignalSource.Current, noise,
                                                                      Weather.Undefind));

                        return new DatFile { Data = data, Name = GetName(entry.Time), Time = entry.Time };
                    }
                // Both extensions share the PRPD builder, which chooses between the phase and HF
                // pattern variants itself from matrix.IsHf.
                case "mshf":
                case "msrt":
                    {
                        byte[] data = await Task.Run(() => ConvertPRPD(file, task, source, entry.Time,
                                                                       expert, task.Type == TaskType.Noise
                                                                                              ? SignalSource.Noise
                                                                                              : SignalSource.Current,
                                                                       noise, Weather.Undefind, isUnlimitedPrps));

                        return new DatFile { Data = data, Name = GetName(entry.Time), Time = entry.Time };
                    }
                case "msac":
                    {
                        byte[] data = await Task.Run(() => ConvertAC(file, task, source, entry.Time,
                                                                     expert, task.Type == TaskType.Noise
                                                                                           ? SignalSource.Noise
                                                                                           : SignalSource.Current, noise,
                                                                     Weather.Undefind));
                        return new DatFile { Data = data, Name = GetName(entry.Time), Time = entry.Time };
                    }
                // A null result tells the caller to skip this file.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps value linearly from [min, max] onto [minScale, maxScale] and clamps the result to
        /// that range; Scale(64, 0, 127, 0, 360) gives about 181.4, and Scale(400, 0, 360, 0, 127)
        /// clamps to 127.
        /// </summary>
        private static Double Scale(Double value, Double min, Double max, Double minScale, Double maxScale)
        {
            Double scaled = minScale + (value - min) / (max - min) * (maxScale - minScale);
            // When max equals min the division gives NaN or infinity, and the result then falls
            // back to minScale; this covers an axis with a single cell.
            if (Double.IsNaN(scaled) || Double.IsInfinity(scaled)) return minScale;
            if (scaled < minScale) return minScale;
            if (scaled > maxScale) return maxScale;
            return scaled;
        }

        /// <summary>
        /// Create BFF4 value.
        /// </summary>
        /// <returns>An array of byte.</returns>
        private static Byte[] BFF4()
        {
            // Four 0xFF bytes fill float fields whose value is unknown, such as temperature and
            // missing band limits.
            return new Byte[] { 0xFF, 0xFF, 0xFF, 0xFF };
        }

        /// <summary>
        /// Converts the TEV to byte array.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="task">The task.</param>
        /// <param name="time">The time of measurement.</param>
        /// <param name="pdexpert">The predict result.</param>
        /// <returns>An array of byte.</returns>
        public static Byte[] ConvertTEV(String file, MeasurementTask task, PrpdSource source,
                                        DateTime time, Dictionary<PDType, Byte> pdexpert, SignalSource signalSource,
                                        String niose, Weather weather = Weather.Undefind)
        {
            // A null task gives a null serial number here.
            var sn = task?.GetParam("SN");

            // For a noise recording the test position code and name are taken from the first
            // finished measurement sibling task, if one exists; the serial number has already been read
            // from the original task.
            if (signalSource == SignalSource.Noise)
            {
                if (task != null && task.Type == TaskType.Noise && task.Owner != null)
                {
                    var t = task.Owner.Subs.FirstOrDefault(s => s.Type == TaskType.Default && s.IsDone);
                    if (t != null) task = t;
                }
            }

            // Both firmware and standard version come from VER; 0xFF humidity and all-FF
            // temperature fill the fields that have no measured value.
            DatfileHeader header = DatFileUtils.Create<DatfileHeader>();
            header.deviceFirmwareVersion = DatFileUtils.Get4DigitVersion(VER);
            header.deviceManufacturer = DatFileUtils.ToUnicode(MAN, 32);
            header.deviceModel = DatFileUtils.ToUnicode(MOD, 32);
            header.deviceSerialNo = DatFileUtils.ToASCIIBytes(sn, 32);
            header.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            header.frequency = FloatMarshal.ToBytes((Single)source.Matrix.Freq);
            header.humidity = 0xFF;
            header.temperature = BFF4();
            // One pattern follows the header: the TEV amplitude block.
            header.patternCount = 1;
            header.standardVersion = DatFileUtils.Get4DigitVersion(VER);
            header.weather = (Byte)weather;
            DatFileUtils.Fill(header.reserved, 0xFF);
            
            TEVAmplitude tev = DatFileUtils.Create<TEVAmplitude>();
            tev.amplitudeUnit = (Byte)AmplitudeUnit.dBmV;
            tev.channel = 1;
            tev.testPositionCode = DatFileUtils.ToASCIIBytes(task.Id, 32);
            tev.testPositionName = DatFileUtils.ToUnicode(task.Name, 128);
            tev.patternType = (Byte)PatternType.TEV_Amp;
            tev.dataType = (Byte)DataType.Integer;
            // The limits are fixed at -30 to 80 whatever the recorded data holds.
            tev.maxLimit = FloatMarshal.ToBytes(80f);
            tev.minLimit = FloatMarshal.ToBytes(-30f);
            tev.signalSource = (Byte)signalSource;
            // This placeholder is overwritten once the recording has been scanned.
            tev.maxAmplitude = FloatMarshal.ToBytes(Single.MinValue);
            // The TEV block has no payload after the structure, so its length is just the
            // structure size.
            tev.dataLength = Marshal.SizeOf<TEVAmplitude>();
            DatFileUtils.Fill(tev.reserved, 0xFF);
            // With no linked noise file a null name is passed into the 54-byte field.
            tev.linkedNoiseData = DatFileUtils.ToASCIIBytes(niose, 54);

            // If no record in the window has pulses, the maximum stays Single.MinValue and the
            // amplitude stays 0 when written.
            Single max = Single.MinValue;
            Single current = 0;

            using (var player = new JalvaRel.IO.RuntimePlayer(file, true))
            {
                var minT = player.Max - TimeSpan.FromSeconds(10); // Константа 10 секунд
                // For a recording shorter than ten seconds the window starts at its first record
                // instead.
                if (minT < player.Min) minT = player.Min;
                var maxT = player.Max;
                for (Int32 i = 0; i < player.IndexKeys.Length; i++)
                {
                    Int64 key = player.IndexKeys[i];

                    // Both bounds are strict, so a record exactly at the end or exactly at the
                    // window start is left out; with Min at 0 s and Max at 25 s only keys between
                    // 15 s and 25 s count.
                    if (key > minT.Ticks && key < maxT.Ticks)
                    {
                        var value = player.File.Read(key);
                        // Unreadable records are skipped, as are records whose first channel has
                        // no pulses; only channel Data[0] is looked at.
                        if (value == null) continue;
                        var record = JalvaRel.Data.TDM.MonitorDataDescriptor.Load(value);
                        if (record == null || record.Data[0].Pulses.Count <= 0)
                            continue;
                        // max holds the highest per-record peak over the window, while current
                        // holds the peak of the last qualifying record in IndexKeys order.
                        Single tm = record.Data[0].Pulses.Max(p => p.ActualAmplitude);
                        if (tm > max) max = tm;
                        current = tm;
                    }
                }

                tev.maxAmplitude = FloatMarshal.ToBytes(max);
                tev.amplitude = FloatMarshal.ToBytes(current);


                Byte[] array = null;
                // Layout: header, TEV block, END block.
                using (MemoryStream stream = new MemoryStream())
                {
                    // Заголовок
                    array = header.Serialize();
                    stream.Write(array, 0, array.Length);
                    // Значение
                    array = tev.Serialize();
                    stream.Write(array, 0, array.Length);
                    // Конец файла
                    array = END().Serialize();
                    stream.Write(array, 0, array.Length);
                    // Образ файла
                    array = stream.ToArray();
                }
                // Writes the total image length into the first four bytes, in BitConverter's
                // platform byte order; this has to come before the checksum, because the CRC
                // covers those bytes.
                Buffer.BlockCopy(BitConverter.GetBytes(array.Length), 0, array, 0, 4);
                // The CRC32 covers every byte except the last four and is stored in them, so any
                // later change to the image would leave it stale.
                Buffer.BlockCopy(BitConverter.GetBytes(CRC32.Calculate(array, array.Length - 4)), 0, array, array.Length - 4, 4);

                return array;
            }
        }

        /// <summary>
        /// Converts the PRPD to byte array.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="task">The task.</param>
        /// <param name="time">The time of measurement.</param>
        /// <param name="pdexpert">The predict result.</param>
        /// <returns>An array of byte.</returns>
        public static Byte[] ConvertPRPD(String file, MeasurementTask task, PrpdSource source,
                                         DateTime time, Dictionary<PDType, Byte> pdexpert, SignalSource signalSource, String niose,
                                         Weather weather = Weather.Undefind, Boolean unlimitedPrps = false)
        {
            var sn = task?.GetParam("SN");

            // The band is read from the task as passed in, before a noise task is swapped for its
            // finished sibling below.
            GetBand(task, out Byte band, out Byte[] low, out Byte[] high);

            if (signalSource == SignalSource.Noise)
            {
                if (task != null && task.Type == TaskType.Noise && task.Owner != null)
                {
                    var t = task.Owner.Subs.FirstOrDefault(s => s.Type == TaskType.Default && s.IsDone);
                    if (t != null) task = t;
                }
            }

            DatfileHeader header = DatFileUtils.Create<DatfileHeader>();
            header.deviceFirmwareVersion = DatFileUtils.Get4DigitVersion(VER);
            header.deviceManufacturer = DatFileUtils.ToUnicode(MAN, 32);
            header.deviceModel = DatFileUtils.ToUnicode(MOD, 32);
            header.deviceSerialNo = DatFileUtils.ToASCIIBytes(sn, 32);
            header.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            header.frequency = FloatMarshal.ToBytes((Single)source.Matrix.Freq);
            header.humidity = 0xFF;
            header.temperature = BFF4();
            // Two patterns follow the header: the PRPD count block and the PRPS block.
            header.patternCount = 2;
            header.standardVersion = DatFileUtils.Get4DigitVersion(VER);
            header.weather = (Byte)weather;
            DatFileUtils.Fill(header.reserved, 0xFF);

            var matrix = source.Matrix;

            // By default the range is -80 to 0 in mV with the phase and waveform PRPD types; an HF
            // matrix switches to the PRPS types, the PC unit and a range of 0 to the matrix's
            // MaxAmp.
            var min = -80f;
            var max = 0f;

            var prpdPattern = PatternType.PRPD_Phase;
            var prpsPattern = PatternType.PRPD_Waveform;
            var au = AmplitudeUnit.mV;
            if (matrix != null && matrix.IsHf)
            {
                prpdPattern = PatternType.PRPS_Phase;
                prpsPattern = PatternType.PRPS_Waveform;
                au = AmplitudeUnit.PC;
                min = 0;
                max = (Single)matrix.MaxAmp;
            }

            PRPD_PRPS prpd = DatFileUtils.Create<PRPD_PRPS>();
            prpd.amplitudeUnit = (Byte)au;
            prpd.bandwidth = band;
            prpd.channel = 1;
            prpd.testPositionCode = DatFileUtils.ToASCIIBytes(task.Id, 32);
            prpd.testPositionName = DatFileUtils.ToUnicode(task.Name, 128);
            prpd.patternGenerationTime = DatFileUtils.ToTORROZOTime(time);
            prpd.patternType = (Byte)prpdPattern;
            prpd.dataType = (Byte)DataType.Integer;
            prpd.maxLimit = FloatMarshal.ToBytes(max);
            prpd.minLimit = FloatMarshal.ToBytes(min);
            prpd.signalSource = (Byte)signalSource;
            // 128 phase bins by 256 amplitude bins of 4-byte integers, so dataLength is 131072
            // bytes of payload plus the structure size.
            prpd.m = 128;
            prpd.n = 256;
            prpd.dataLength = prpd.m * prpd.n * 4 + Marshal.SizeOf<PRPD_PRPS>();
            DatFileUtils.Fill(prpd.reserved, 0xFF);
            prpd.linkedNoiseData = DatFileUtils.ToASCIIBytes(niose, 54);
            prpd.lowerFrequency = low;
            prpd.higherFrequency = high;
            // Each probability goes to the array slot given by the pattern type's integer value;
            // types missing from the map keep the slot's existing value.
            if (pdexpert != null)
            {
                foreach (var expert in pdexpert)
                {
                    prpd.PDTypeProbability[(Int32)expert.Key] = expert.Value;
                }
            }

            DatFileUtils.CheckPrpb(prpd.PDTypeProbability);

            // Indexed as [phase bin, amplitude bin]; with no matrix items every count stays zero.
            Int32[,] counts = new Int32[prpd.m, prpd.n];
            if (matrix.Items.Count > 0)
            {
                foreach (var item in matrix.Items)
                {
                    // The item's column index is stretched over 0 to 360 degrees across Mx
                    // columns, so with Mx 128, column 32 gives about 90.7 degrees before the
                    // channel shift; the optional extra shift and the user phase correction are
                    // applied only when they are present or differ.
                    Double phase = JalvaRel.Data.ComplexPulseTools.ShiftPhase(Scale(item.X, 0.0, matrix.Mx - 1.0, 0.0, 360), matrix.ChannelShift);
                    if (matrix.AdditionalShift.HasValue)
                        phase = JalvaRel.Data.ComplexPulseTools.ShiftPhase(phase, matrix.AdditionalShift.Value);
                    if (matrix.ChannelPhase != matrix.ChannelPhaseUser)
                        phase = JalvaRel.Data.ComplexPulseTools.ShiftPhase(phase, matrix.ChannelPhase, matrix.ChannelPhaseUser);
                    // Degrees become a bin from 0 to 127 by truncation, so 180 degrees gives 63.5
                    // and lands in bin 63.
                    Int32 p = (Int32)Scale(phase, 0.0, 360, 0.0, prpd.m - 1.0);
                    // The row index becomes an amplitude between MinAmp and MaxAmp and then a bin
                    // across min..max; an amplitude of -40 in the default -80..0 range gives
                    // 127.5, so bin 127, and values outside the range clamp to bin 0 or 255.
                    Int32 n = (Int32)Scale(Scale(item.Y, 0, matrix.My - 1.0, matrix.MinAmp, matrix.MaxAmp), min, max, 0, prpd.n - 1.0);
                    // Items falling into the same cell add their counts together.
                    counts[p, n] += item.Count;
                }
            }

            Byte[] prpdData = new Byte[prpd.m * prpd.n * 4];
            // BlockCopy copies the 2-D array row-major: all 256 amplitude bins of phase bin 0 come
            // first, then those of phase bin 1, and so on, each in platform byte order.
            Buffer.BlockCopy(counts, 0, prpdData, 0, prpdData.Length);

            using (JalvaRel.IO.RuntimePlayer player = new JalvaRel.IO.RuntimePlayer(file, true))
            {
                // PRPS is capped at the rounded matrix frequency in cycles, so a frequency of 50.0
                // allows cycle numbers up to 50; with the unlimited flag only the 60-second window
                // below limits it.
                var maxApCount = (Int32)Math.Round(source.Matrix.Freq);
                if (unlimitedPrps)
                {
                    maxApCount = Int32.MaxValue;
                }

                PRPD_PRPS prps = DatFileUtils.Create<PRPD_PRPS>();
                prps.amplitudeUnit = (Byte)au;
                prps.bandwidth = band;
                prps.channel = 1;
                prps.testPositionCode = DatFileUtils.ToASCIIBytes(task.Id, 32);
                prps.testPositionName = DatFileUtils.ToUnicode(task.Name, 128);
                prps.patternGenerationTime = DatFileUtils.ToTORROZOTime(time);
                prps.patternType = (Byte)prpsPattern;
                prps.dataType = (Byte)DataType.Float;
                prps.maxLimit = FloatMarshal.ToBytes(max);
                prps.minLimit = FloatMarshal.ToBytes(min);
                prps.signalSource = (Byte)signalSource;
                prps.m = 128;
                // The cycle count starts at zero and is replaced once the points have been
                // gathered.
                prps.p = 0;
                prps.dataLength = prpd.m * prps.p * 4 + Marshal.SizeOf<PRPD_PRPS>();
                DatFileUtils.Fill(prps.reserved, 0xFF);
                prps.linkedNoiseData = DatFileUtils.ToASCIIBytes(niose, 54);
                prps.lowerFrequency = low;
                prps.higherFrequency = high;
                // Only records from the recording's first 60 seconds are used, with both ends
                // inclusive.
                DateTime start = player.Min;
                DateTime
                    end = player.Min
                             .AddSeconds(60);

                // Each point holds (cycle number, phase bin, amplitude).
                List<Tuple<Int32, Int32, Single>> points = new List<Tuple<Int32, Int32, Single>>();
                Int32 maxNumber = 0;
                for (Int32 i = 0; i < player.IndexKeys.Length; i++)
                {
                    if (player.IndexKeys[i] >= start.Ticks && player.IndexKeys[i] <= end.Ticks)
                    {
                        var recordData = player.File.Read(player.IndexKeys[i]);
                        if (recordData == null) continue;
                        var record = JalvaRel.Data.TDM.MonitorDataDescriptor.Load(recordData);
                        if (record == null)
                            continue;
                        // total is the cycle count of this record; maxNumber holds the totals of
                        // earlier records, which keeps cycle numbers continuous across records.
                        Int32 total = record.Data[0].SinCount;
                        Int32 number = -1;
                        foreach (var pulse in record.Data[0].Pulses)
                        {
                            // With total 50 and NumOfPart 1, a pulse with SinCount 57 after one
                            // earlier record (maxNumber 50) gets 57 - 50 + 50 = 57.
                            number = pulse.SinCount - total * record.NumOfPart + maxNumber;
                            // A pulse numbered exactly maxApCount is kept, and the first pulse
                            // past it ends this record; number stays -1 for a record with no
                            // pulses, so scanning goes on to the next record.
                            if (number > maxApCount) break;
                            Int32 p = (Int32)Scale(pulse.Phase, 0, 360, 0, prps.m - 1.0);
                            points.Add(new Tuple<Int32, Int32, Single>(number, p, pulse.ActualAmplitude));
                        }

                        // The record's total is added only after its pulses have been numbered
                        // against the old offset.
                        maxNumber += total;
                        // Once a record passes the cap, no further records are read.
                        if (number > maxApCount) break;
                    }
                }

                // The row count is the highest cycle number plus one, so numbers up to 50 give 51
                // rows; with no points the block has zero rows and an empty payload.
                prps.p = points.Count == 0 ? 0 : points.Max(p => p.Item1) + 1;
                prps.dataLength = prpd.m * prps.p * 4 + Marshal.SizeOf<PRPD_PRPS>();
                if (pdexpert != null)
                {
                    foreach (var expert in pdexpert)
                    {
                        prps.PDTypeProbability[(Int32)expert.Key] = expert.Value;
                    }
                }

                DatFileUtils.CheckPrpb(prps.PDTypeProbability);

                // Laid out as [cycle, phase bin], and every cell starts at the lower limit, so a
                // cell without a pulse reads as min.
                Single[,] prpsCells = new Single[prps.p, prps.m];
                for (Int32 i = 0; i < prps.p; i++)
                    for (Int32 j = 0; j < prps.m; j++)
                        prpsCells[i, j] = min;
                foreach (var point in points)
                {
                    var x = point.Item1;
                    var p = point.Item2;
                    if (x >= prps.p) break;
                    // When several pulses land in the same cell the one added last wins; values
                    // are not maximised.
                    prpsCells[x, p] = point.Item3;
                }

                Byte[] prpsData = new Byte[prps.m * prps.p * 4];
                Buffer.BlockCopy(prpsCells, 0, prpsData, 0, prpsData.Length);

                Byte[] array = null;
                // Layout: header, PRPD structure with its counts, PRPS structure with its cells,
                // END block.
                using (MemoryStream stream = new MemoryStream())
                {
                    // Заголовок
                    array = header.Serialize();
                    stream.Write(array, 0, array.Length);
                    // Значение PRPD
                    array = prpd.Serialize();
                    stream.Write(array, 0, array.Length);
                    stream.Write(prpdData, 0, prpdData.Length);
                    // Значение PRPS
                    array = prps.Serialize();
                    stream.Write(array, 0, array.Length);
                    stream.Write(prpsData, 0, prpsData.Length);
                    // Конец файла
                    array = END().Serialize();
                    stream.Write(array, 0, array.Length);
                    // Образ файла
                    array = stream.ToArray();
                }
                // The same length-then-CRC step as the other builders, done in the same order.
                Buffer.BlockCopy(BitConverter.GetBytes(array.Length), 0, array, 0, 4);
                Buffer.BlockCopy(BitConverter.GetBytes(CRC32.Calculate(array, array.Length - 4)), 0, array,
                                 array.Length - 4, 4);

                return array;
            }
        }

        /// <summary>
        /// Gets the band.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="band">The band.</param>
        /// <param name="low">The low.</param>
        /// <param name="high">The high.</param>
        private static void GetBand(MeasurementTask task, out Byte band, out Byte[] low, out Byte[] high)
        {
            try
            {
                // Defaults are set first so every out parameter is assigned on each return path;
                // 0xFF and all-FF bytes mean unknown.
                band = 0xFF;
                low = BFF4();
                high = BFF4();

                var sBand = task.GetParam("BAND");
                var sLow = task.GetParam("LOW");
                var sHigh = task.GetParam("HIGH");

                // All three parameters must be present, or all three keep their defaults.
                if (String.IsNullOrEmpty(sBand) || String.IsNullOrEmpty(sLow) || String.IsNullOrEmpty(sHigh))
                    return;

                // A non-numeric value, or a band over 255, throws, and the catch then puts all
                // three values back, undoing any that were already set.
                band = System.Convert.ToByte(sBand);
                // The limits are parsed as integers and then stored as Single floats.
                low = FloatMarshal.ToBytes((Single)System.Convert.ToInt32(sLow));
                high = FloatMarshal.ToBytes((Single)System.Convert.ToInt32(sHigh));

                // When LOW parses to 440000000, the lower frequency written becomes 300000000
                // instead.
                if (System.Convert.ToInt32(sLow) == 440000000)
                {
                    low = FloatMarshal.ToBytes(300000000f);
                }
            }
            catch
            {
                band = 0xFF;
                low = BFF4();
                high = BFF4();
            }
        }


        /// <summary>
        /// Gets the maximum limit value based on the provided peak value.
        /// </summary>
        /// <param name="peak">The peak RMS value.</param>
        /// <returns>A double.</returns>
        public static double GetMaxLimit(double peak)
        {
            // Rounds a peak up to the next step of 1, 5, 10, 50, 100, 500, 1000 or 5000, with the
            // comparison exclusive at each step: 5 gives 10, 37 gives 50, any negative gives 1,
            // and anything from 1000 up gives 5000.
            double result = 0;
            if (peak < 1)
            {
                result = 1;
            }
            else if (peak < 5)
            {
                result = 5;
            }
            else if (peak < 10)
            {
                result = 10;
            }
            else if (peak < 50)
            {
                result = 50;
            }
            else if (peak < 100)
            {
                result = 100;
            }
            else if (peak < 500)
            {
                result = 500;
            }
            else if (peak < 1000)
            {
                result = 1000;
            }
            else
            {
                result = 5000;
            }

            return result;
        }

        /// <summary>
        /// Converts the AC to byte array.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="task">The task.</param>
        /// <param name="time">The time.</param>
        /// <param name="pdexpert">The PD expert.</param>
        /// <param name="signalSource">The signal source.</param>
        /// <param name="niose">The niose.</param>
        /// <param name="weather">The weather.</param>
        /// <returns>An array of byte.</returns>
        public static Byte[] ConvertAC(String file, MeasurementTask task, PrpdSource source,
                                       DateTime time, Dictionary<PDType, Byte> pdexpert, SignalSource signalSource,
                                       String niose, Weather weather = Weather.Undefind)
        {
            var sn = task?.GetParam("SN");

            // The band is read from the task as passed in, before any swap to a noise sibling.
            GetBand(task, out Byte band, out Byte[] low, out Byte[] high);

            if (signalSource == SignalSource.Noise)
            {
                if (task != null && task.Type == TaskType.Noise && task.Owner != null)
                {
                    var t = task.Owner.Subs.FirstOrDefault(s => s.Type == TaskType.Default && s.IsDone);
                    if (t != null) task = t;
                }
            }

            DatfileHeader header = DatFileUtils.Create<DatfileHeader>();
            header.deviceFirmwareVersion = DatFileUtils.Get4DigitVersion(VER);
            header.deviceManufacturer = DatFileUtils.ToUnicode(MAN, 32);
            header.deviceModel = DatFileUtils.ToUnicode(MOD, 32);
            header.deviceSerialNo = DatFileUtils.ToASCIIBytes(sn, 32);
            header.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            header.frequency = FloatMarshal.ToBytes((Single)source.Matrix.Freq);
            header.humidity = 0xFF;
            header.temperature = BFF4();
            // Up to four patterns follow the header: feature, phase, flight time and waveform; the
            // count drops by one when there is no waveform file.
            header.patternCount = 4;
            header.standardVersion = DatFileUtils.Get4DigitVersion(VER);
            header.weather = (Byte)weather;
            DatFileUtils.Fill(header.reserved, 0xFF);

            // 255 is the sensor type kept for HFCT matrices.
            var inductive = (Byte)255;
            ACFeaturePattern acfeature = DatFileUtils.Create<ACFeaturePattern>();
            var max = 5000f;
            var min = 0f;
            Byte amplitudeUnit = (Byte)AmplitudeUnit.mV;
            // Non-HFCT sensors are marked as inductive (0x01) with unit 4 and range -20..100; HFCT
            // keeps unit 6, range 0..5000, and sensor type 255.
            if (source.Matrix.MeasurementType != MeasurementType.HFCT)
            {
                inductive = 0x01;
                amplitudeUnit = (Byte)AmplitudeUnit.dBuV;
                min = -20f;
                max = 100f;
            }

            acfeature.amplitudeUnit = amplitudeUnit;
            acfeature.bandwidth = band;
            acfeature.channel = 1;
            acfeature.testPositionCode = DatFileUtils.ToASCIIBytes(task.Id, 32);
            acfeature.testPositionName = DatFileUtils.ToUnicode(task.Name, 128);
            acfeature.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            // Copies the header's already-encoded frequency bytes.
            acfeature.frequency = header.frequency;
            acfeature.patternType = (Byte)PatternType.AC_Feature;
            acfeature.dataType = (Byte)DataType.Float;
            acfeature.maxLimit = FloatMarshal.ToBytes(max);
            acfeature.minLimit = FloatMarshal.ToBytes(min);
            acfeature.signalSource = (Byte)signalSource;
            // Four values, matching the four signal fields that the calculator result fills
            // further down.
            acfeature.n = 4;
            acfeature.sensorType = inductive;
            // The feature block has no payload after the structure.
            acfeature.dataLength = Marshal.SizeOf<ACFeaturePattern>();
            DatFileUtils.Fill(acfeature.reserved, 0xFF);
            acfeature.linkedNoiseData = DatFileUtils.ToASCIIBytes(niose, 54);
            acfeature.lowerFrequency = low;
            acfeature.higherFrequency = high;
            if (pdexpert != null)
            {
                foreach (var expert in pdexpert)
                {
                    acfeature.PDTypeProbability[(Int32)expert.Key] = expert.Value;
                }
            }

            DatFileUtils.CheckPrpb(acfeature.PDTypeProbability);

            ACPhasePattern acphase = DatFileUtils.Create<ACPhasePattern>();
            acphase.amplitudeUnit = amplitudeUnit;
            acphase.channel = 1;
            acphase.testPositionCode = DatFileUtils.ToASCIIBytes(task.Id, 32);
            acphase.testPositionName = DatFileUtils.ToUnicode(task.Name, 128);
            acphase.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            acphase.patternType = (Byte)PatternType.AC_Phase;
            acphase.dataType = (Byte)DataType.Float;
            acphase.maxLimit = FloatMarshal.ToBytes(max);
            acphase.minLimit = FloatMarshal.ToBytes(min);
            acphase.signalSource = (Byte)signalSource;
            // A first estimate: the sum of item counts, with two floats per point; both fields are
            // recalculated from the bytes actually written.
            acphase.n = source.Matrix.Items.Count > 0 ? source.Matrix.Items.Sum(i => i.Count) : 0;
            acphase.sensorType = inductive;
            acphase.dataLength = Marshal.SizeOf<ACPhasePattern>() + 2 * acphase.n * 4;
            DatFileUtils.Fill(acphase.reserved, 0xFF);

            if (pdexpert != null)
            {
                foreach (var expert in pdexpert)
                {
                    acphase.PDTypeProbability[(Int32)expert.Key] = expert.Value;
                }
            }

            DatFileUtils.CheckPrpb(acphase.PDTypeProbability);

            Byte[] data = null;
            using (MemoryStream stream = new MemoryStream())
            {
                // Each item is written Count times as a (degrees, amplitude) float pair; an item
                // at column 0 and the top row with Count 3 writes (0, MaxAmp) three times; no
                // channel shift is applied here.
                foreach (var item in source.Matrix.Items)
                {
                    Single x = (Single)Scale(item.X, 0, source.Matrix.Mx - 1.0, 0, 360);
                    Single y = (Single)Scale(item.Y, 0, source.Matrix.My - 1.0, source.Matrix.MinAmp,
                                             source.Matrix.MaxAmp);
                    for (Int32 i = 0; i < item.Count; i++)
                    {
                        stream.Write(BitConverter.GetBytes(x), 0, 4);
                        stream.Write(BitConverter.GetBytes(y), 0, 4);
                    }
                }

                data = stream.ToArray();
            }

            // Eight bytes per point gives the point count from the payload size.
            acphase.n = data.Length / 8;
            acphase.dataLength = Marshal.SizeOf<ACPhasePattern>() + 2 * acphase.n * 4;
            // The peak scan starts at the lower limit, 0 or -20, so a recording with no pulses
            // ends up at GetMaxLimit of that value.
            Double maxAmp = min;

            // Collects every record's first channel across the whole recording for the flight-time
            // pattern; no time window is used.
            FlyTimeMatrix matrix = new FlyTimeMatrix();

            using (JalvaRel.IO.RuntimePlayer player = new JalvaRel.IO.RuntimePlayer(file, true))
            {
                PDUnit.Online.ACCalculator.ACResult res = null;
                for (Int32 i = 0; i < player.IndexKeys.Length; i++)
                {
                    var recordData = player.File.Read(player.IndexKeys[i]);
                    if (recordData == null) continue;
                    var record = JalvaRel.Data.TDM.MonitorDataDescriptor.Load(recordData);
                    if (record != null && record.Data.Count > 0)
                    {
                        matrix.Append(record.Data[0]);
                        // The calculator is tried on each record until it first returns a result,
                        // and that result's Peak seeds the maximum; records for which it returns
                        // null add nothing, and after that each record's largest pulse amplitude
                        // is compared in.
                        if (res == null)
                        {
                            res = PDUnit.Online.ACCalculator.TryCalculate(record.Data[0], null);
                            if (res != null && res.Peak > maxAmp)
                                maxAmp = res.Peak;
                        }
                        else if (record.Data[0].Pulses.Count > 0)
                        {
                            maxAmp = Math.Max(maxAmp, record.Data[0].Pulses.Max(p => p.ActualAmplitude));
                        }
                    }
                }

                // Rounds the peak up to a scale step, so a peak of 37 gives 50; this replaces the
                // fixed maxima of the feature, phase, flight and waveform blocks, while their
                // minima stay.
                maxAmp = GetMaxLimit(maxAmp);
                acfeature.maxLimit = FloatMarshal.ToBytes((Single)maxAmp);
                // If no record gave a result, the four signal fields keep the values Create gave
                // them.
                if (res != null)
                {
                    acfeature.signalPeak = FloatMarshal.ToBytes((Single)res.Peak);
                    acfeature.signalRMS = FloatMarshal.ToBytes((Single)res.Rms);
                    // The calculator's P50 and P100 values go into F1 and F2.
                    acfeature.signalF1 = FloatMarshal.ToBytes((Single)res.P50);
                    acfeature.signalF2 = FloatMarshal.ToBytes((Single)res.P100);
                }
            }

            acphase.maxLimit = FloatMarshal.ToBytes((Single)maxAmp);

            ACFlyPattern acfly = DatFileUtils.Create<ACFlyPattern>();
            acfly.amplitudeUnit = amplitudeUnit;
            acfly.channel = 1;
            acfly.testPositionCode = DatFileUtils.ToASCIIBytes(task.Id, 32);
            acfly.testPositionName = DatFileUtils.ToUnicode(task.Name, 128);
            acfly.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            acfly.patternType = (Byte)PatternType.AC_Pulse;
            acfly.dataType = (Byte)DataType.Float;
            acfly.maxLimit = FloatMarshal.ToBytes(max);
            acfly.minLimit = FloatMarshal.ToBytes(min);
            acfly.signalSource = (Byte)signalSource;
            // A provisional value; it is replaced below by the number of flight points actually
            // written.
            acfly.n = acphase.n;
            acfly.sensorType = inductive;
            acfly.dataLength = Marshal.SizeOf<ACPhasePattern>() + 2 * acphase.n * 4;
            acfly.intervalUnit = (Byte)TORROZO.Conversion.Zaltadex.TimeUnit.uS;
            DatFileUtils.Fill(acfly.reserved, 0xFF);
            acfly.maxLimit = FloatMarshal.ToBytes((Single)maxAmp);
            if (pdexpert != null)
            {
                foreach (var expert in pdexpert)
                {
                    acfly.PDTypeProbability[(Int32)expert.Key] = expert.Value;
                }
            }

            DatFileUtils.CheckPrpb(acfly.PDTypeProbability);

            Byte[] flyData = null;
            Int32 count = 0;
            using (MemoryStream stream = new MemoryStream())
            {
                // Each cell holding k hits writes k copies of its (x, y) pair, with row and column
                // indices scaled onto MinX..MaxX and MinY..MaxY; with 100 rows, row 0 maps to MinX
                // and row 99 to MaxX, and a single-row axis maps to MinX.
                var m = matrix.Matrix.GetLength(0);
                var n = matrix.Matrix.GetLength(1);
                for (Int32 i = 0; i < m; i++)
                {
                    Single x = (Single)Scale(i, 0, m - 1.0, matrix.MinX, matrix.MaxX);
                    for (Int32 j = 0; j < n; j++)
                    {
                        Single y = (Single)Scale(j, 0, n - 1.0, matrix.MinY, matrix.MaxY);
                        if (matrix.Matrix[i, j] > 0)
                        {
                            for (Int32 k = 0; k < matrix.Matrix[i, j]; k++)
                            {
                                stream.Write(BitConverter.GetBytes(x), 0, 4);
                                stream.Write(BitConverter.GetBytes(y), 0, 4);
                                count++;
                            }
                        }
                    }
                }

                flyData = stream.ToArray();
            }

            // The length is recalculated from the bytes actually written.
            acfly.dataLength = Marshal.SizeOf<ACPhasePattern>() + flyData.Length;
            acfly.n = count; //飞行时间图纵坐标点数

            // The waveform comes from a sibling file with the same name and the mswf extension.
            String wflFilePath = Path.ChangeExtension(file, "mswf");
            ACWaveform acWave = new ACWaveform();
            Byte[] waveData = null;
            if (!File.Exists(wflFilePath))
            {
                // Lowered so the header's pattern count matches the blocks written when there is
                // no waveform.
                header.patternCount--;
            }
            else
            {
                // The whole file is read into memory; a read or parse exception is not caught here
                // and propagates out through Convert to its caller.
                var wflFile = JalvaRel.Data.WaveformFile.Parse(File.ReadAllBytes(wflFilePath));
                //构建波形结构
                acWave = DatFileUtils.Create<ACWaveform>();
                acWave.amplitudeUnit = amplitudeUnit;
                acWave.channel = 1;
                acWave.testPositionCode = DatFileUtils.ToASCIIBytes(task.Id, 32);
                acWave.testPositionName = DatFileUtils.ToUnicode(task.Name, 128);
                acWave.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
                acWave.patternType = (Byte)PatternType.AC_Waveform;
                acWave.dataType = (Byte)DataType.Float;
                acWave.maxLimit = FloatMarshal.ToBytes(max);
                acWave.minLimit = FloatMarshal.ToBytes(min);
                acWave.signalSource = (Byte)signalSource;
                // Each sample takes four bytes in the payload, so dataLength is the structure size
                // plus four times the sample count.
                acWave.n = wflFile.Samples.Length; //记录的采样点数
                acWave.sensorType = inductive; //采样类型
                acWave.dataLength = Marshal.SizeOf<ACWaveform>() + acWave.n * 4;
                DatFileUtils.Fill(acWave.reserved, 0xFF);
                // The sampling rate is truncated to a whole number.
                acWave.sampleRate = (Int64)wflFile.Header.SamplingRate; //采样率
                acWave.maxLimit = FloatMarshal.ToBytes((Single)maxAmp);
                if (pdexpert != null)
                {
                    foreach (var expert in pdexpert)
                    {
                        acWave.PDTypeProbability[(Int32)expert.Key] = expert.Value;
                    }
                }

                DatFileUtils.CheckPrpb(acWave.PDTypeProbability);
                waveData = new Byte[wflFile.Samples.Length * 4];
                Buffer.BlockCopy(wflFile.Samples, 0, waveData, 0, waveData.Length);
            }

            Byte[] array = null;
            // Layout: header, feature, phase with its points, flight with its points, the waveform
            // with its samples if present, then the END block.
            using (MemoryStream stream = new MemoryStream())
            {
                // Заголовок
                array = header.Serialize();
                stream.Write(array, 0, array.Length);
                // Значение
                array = acfeature.Serialize();
                stream.Write(array, 0, array.Length);
                // Значение
                array = acphase.Serialize();
                stream.Write(array, 0, array.Length);
                stream.Write(data, 0, data.Length);
                // Значение
                array = acfly.Serialize();
                stream.Write(array, 0, array.Length);
                stream.Write(flyData, 0, flyData.Length);

                if (waveData != null)
                {
                    array = acWave.Serialize();
                    stream.Write(array, 0, array.Length);
                    stream.Write(waveData, 0, waveData.Length);
                }

                // Конец файла
                array = END().Serialize();
                stream.Write(array, 0, array.Length);
                // Образ файла
                array = stream.ToArray();
            }
            // The length goes in first and the CRC second, as in the other builders, so the
            // checksum covers the final length bytes.
            Buffer.BlockCopy(BitConverter.GetBytes(array.Length), 0, array, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(CRC32.Calculate(array, array.Length - 4)), 0, array, array.Length - 4, 4);
            return array;
        }

        /// <summary>
        /// Builds the closing block with its reserved bytes set to 0xFF; since it is written last,
        /// the CRC stored in the image's final four bytes lands inside it.
        /// </summary>
        private static DatFileEnd END()
        {
            DatFileEnd e = DatFileUtils.Create<DatFileEnd>();

            DatFileUtils.Fill(e.reserved, 0xFF);

            return e;
        }
    }
}
