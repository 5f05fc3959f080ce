/*
 * Turns stored measurement files into binary .dat records. The public Convert walks a task's
 * files, loads each file's matrices, pairs the file with the latest earlier noise file, and
 * dispatches on the file extension to ConvertTEV, ConvertPRPD or ConvertAC. Before dispatch, GPS
 * attributes are read and, for UHF matrices only, an expert per-type probability map is built;
 * both are handed to the converter. Each converter fills a header and one or more pattern structs,
 * writes them in a fixed order followed by an end block, and then overwrites the first four bytes
 * with the total length and the last four with a CRC32 of all earlier bytes. The caller's
 * usedNoise list is shared state that gathers every noise file actually linked.
 */
using JalvaRel.Data;
using JalvaRel.Data.TDM;
using JalvaRel.IO;
using PDUnit.Online;
using TORROZO.Conversion;
using TORROZO.Conversion.Zaltadex;
using TORROZO.Conversion.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace PDUnit.Providers
{
    public static class TORROZODatFileConverterJingsau
    {
        /// <summary>
        /// MAN and MOD fill the header's manufacturer and model fields and also form the start of
        /// every output file name. VER is written as both the firmware version and the standard
        /// version.
        /// </summary>
        private const string MAN = "TORROZO";
        private const string MOD = "PD74i";
        private const string VER = "1.0.0.0";

        /// <summary>
        /// Works through task.Files in order and returns one DatFile for each file that exists, has
        /// at least one matrix and has a supported extension. Any other file is skipped without an
        /// error, so the result can be shorter than task.Files. usedNoise is appended to rather
        /// than replaced, and a noise file is added only if it is not already in the list, even
        /// across calls that share the list.
        /// </summary>
        public static async Task<List<DatFile>> Convert(DataModel.MeasurementTask task, List<DatFile> noiseFiles, List<DatFile> usedNoise, PdExpertResultProvider provider,bool isUnlimitedPrps, bool isNoise = false)
        {
            List<DatFile> result = new List<DatFile>();
            foreach (var file in task.Files)
            {
                if (File.Exists(file))
                {
                    // The file entry is given a parent folder entry for its directory. Its Time
                    // drives the noise lookup, the output name and the DatFile time.
                    DataModel.StorageEntry taskEntry = new DataModel.StorageEntry(new DataModel.StorageEntry(null, Path.GetDirectoryName(file), DataModel.StorageEntryType.Folder), file, DataModel.StorageEntryType.File);
                    MatrixCollection matrices = await taskEntry.TryGetMatrix(3);
                    // A null collection skips the file. An empty one also skips it, because
                    // FirstOrDefault below then returns null.
                    if (matrices != null)
                    {
                        // Only the first matrix is converted. The whole collection is still kept
                        // as MatrixSource because the expert analysis is given all of it.
                        IPdMatrix pdMatrix = matrices.FirstOrDefault();
                        if (pdMatrix != null)
                        {
                            DataModel.PrpdSource source = new DataModel.PrpdSource { Matrix = pdMatrix, MatrixSource = matrices };
                            // Picks the newest noise file strictly older than the entry. For
                            // example, with noise files at T-5 min and T-1 min and an entry at T,
                            // the T-1 min file is chosen. An entry older than every noise file
                            // gets null and no linked noise.
                            DatFile noise = noiseFiles.Where(n => n.Time < taskEntry.Time).OrderByDescending(i => i.Time).FirstOrDefault();
                            if (noise != null && !usedNoise.Contains(noise))
                                usedNoise.Add(noise);
                            // noise?.Name becomes the linked noise reference written into the
                            // patterns. It is null when no earlier noise file exists.
                            DatFile convert = await Convert(file, task, taskEntry, source, noise?.Name, provider, isUnlimitedPrps, isNoise);
                            if (convert != null)
                            {
                                result.Add(convert);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Produces 17 digits running from year to milliseconds, with no separators. The DateTime
        /// is formatted as given, with no time-zone conversion.
        /// </summary>
        public static string TimeString(DateTime value)
        {
            return value.ToString("yyyyMMddHHmmssfff");
        }

        /// <summary>
        /// Builds MAN_MOD_B_time.dat for noise output or MAN_MOD_T_time.dat otherwise. Two entries
        /// in the same millisecond with the same isNoise flag therefore get identical names.
        /// </summary>
        public static string GetName(DateTime value, DataModel.MeasurementTask task, bool isNoise = false)
        {
            var time = TimeString(value);
            var ext = isNoise ? "B" : "T";
            return $"{MAN}_{MOD}_{ext}_{time}.dat";
        }

        /// <summary>
        /// Only five defect ids have their own PDType; every other id, including negative ones,
        /// returns BuZhi.
        /// </summary>
        public static PDType GetPDType(int id)
        {
            switch (id)
            {
                case 2007: return PDType.DaDianHe;
                case 2008: return PDType.JiDianOrFuGuanYongLiuFangDian;
                case 8: return PDType.XiaoLeiDianFangDian;
                case 2011: return PDType.BaoMianFangDian;
                case 9: return PDType.DianJiDianXiFangDian;
                default:
                    return PDType.BuZhi;
            }
        }

        /// <summary>
        /// Runs the expert provider over the matrix collection and returns the reliability of each
        /// detected PD type as a byte. Each value is later stored in every pattern's
        /// PDTypeProbability slot indexed by the PDType's integer value.
        /// </summary>
        private static async Task<Dictionary<PDType, byte>> GetPdExpertResult(DataModel.PrpdSource source, PdExpertResultProvider provider)
        {
            try
            {
                var result = new Dictionary<PDType, byte>();
                // Only UHF matrices get an expert result. Every other type, and any failure,
                // gives an empty dictionary.
                if (source?.Matrix == null || source.Matrix.MeasurementType != JalvaRel.Data.MeasurementType.UHF)
                    return new Dictionary<PDType, byte>();
                // A single enabled channel 0 is built and given the full matrix collection, so the
                // provider sees every matrix, not only the one being converted.
                var channels = new PdChannelCollection<IComplexPulse>();
                channels.Add(0, new PdChannel<IComplexPulse>(0, channels) { IsEnabled = true });
                channels.Matrix =  source.MatrixSource;
                var list = await provider.ProcessAsync(channels, null);
                // Only the first result per defect id is used. Where several ids map to the same
                // type, such as BuZhi, the first one kept wins.
                foreach (var i in list.GroupBy(i=>i.Source.Defect.Id))
                {
                    var info = i.First();
                    result.TryAdd(GetPDType(i.Key), (byte)info.Source.Reliability);
                }
                return result;
            }
            catch
            {
                return new Dictionary<PDType, byte>();
            }
        }

        /// <summary>
        /// Extension that reads the L_LAT, L_LNG and L_ALT attributes after CheckAttributesAsync
        /// has loaded them. Any exception, such as a failing attribute read or number conversion,
        /// discards the fields already set and returns a fresh Undefined, so the coordinates are
        /// written either all together or not at all.
        /// </summary>
        public static async Task<ZaltadexGpsInfo> GetGpsInfoAsync(this DataModel.StorageEntry entry)
        {
            try
            {
                var info = ZaltadexGpsInfo.Undefined();
                await entry.CheckAttributesAsync();
                info.Latitude = LocationService.StingToDouble(entry.Attributes["L_LAT"]);
                info.Longitude = LocationService.StingToDouble(entry.Attributes["L_LNG"]);
                info.Altitude = LocationService.StingToDouble(entry.Attributes["L_ALT"]);
                return info;
            }
            catch
            {
                return ZaltadexGpsInfo.Undefined();
            }
        }

        /// <summary>
        /// GPS data and the expert result are computed before the extension is checked, so a file
        /// with an unsupported extension still costs a provider call. The extension is compared
        /// case-sensitively with the dot removed, so "MSTE" would not match "mste".
        /// </summary>
        private static async Task<DatFile> Convert(string file, DataModel.MeasurementTask task, DataModel.StorageEntry entry, DataModel.PrpdSource source, string noise, PdExpertResultProvider provider, bool isUnlimitedPrps, bool isNoise = false)
        {
            var gpsInfo = await GetGpsInfoAsync(entry);
            var expert = await GetPdExpertResult(source, provider);
            var ext = Path.GetExtension(file).Replace(".", string.Empty);
            switch (ext)
            {
                case "mste":
                    // A Noise task marks its patterns as BackgroundNoise and every other task as
                    // Device. The synchronous converter, which reads the file, runs on the thread
                    // pool through Task.Run. Name and Time both come from entry.Time.
                    return new DatFile { Data = await Task.Run(() => ConvertTEV(file, task, source, entry.Time, expert, task.Type == DataModel.TaskType.Noise ? SignalSource.BackgroundNoise : SignalSource.Device,noise,Weather.Unknown,gpsInfo)), Name = GetName(entry.Time , task, isNoise), Time = entry.Time };
                case "mshf":
                case "msrt":
                   return new DatFile { Data = await Task.Run(() => ConvertPRPD(file, task, source, entry.Time, expert, task.Type == DataModel.TaskType.Noise ? SignalSource.BackgroundNoise : SignalSource.Device, noise, Weather.Unknown, isUnlimitedPrps, gpsInfo)), Name = GetName(entry.Time, task, isNoise), Time = entry.Time };
                case "msac":
                    return new DatFile { Data = await Task.Run(() => ConvertAC(file, task, source, entry.Time, expert, task.Type == DataModel.TaskType.Noise ? SignalSource.BackgroundNoise : SignalSource.Device,noise,Weather.Unknown,gpsInfo)), Name = GetName(entry.Time, task, isNoise), Time = entry.Time };
            }
            // Unsupported extensions return null, which the public Convert drops.
            return null;
        }

        /// <summary>
        /// Maps value linearly from min..max onto minScale..maxScale and clamps to that range. For
        /// example, 50 on 0..100 mapped to 0..360 gives 180, and 150 is clamped to 360. When max
        /// equals min, the division gives NaN or Infinity, which returns minScale.
        /// </summary>
        private static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            var calcScale = minScale + ((value - min) / (max - min) * (maxScale - minScale));
            if (double.IsNaN(calcScale) || double.IsInfinity(calcScale))
                return minScale;
            if (calcScale < minScale)
                return minScale;
            if (calcScale > maxScale)
                return maxScale;
            return calcScale;
        }

        /// <summary>
        /// A new array is returned on each call, so fields set from it never share storage.
        /// </summary>
        private static byte[] BFF4()
        {
            return new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };
        }

        /// <summary>
        /// Builds a single-pattern file holding the highest and the most recent pulse amplitude
        /// from the last ten seconds of the recording. The pdexpert argument is not written into
        /// this pattern.
        /// </summary>
        public static byte[] ConvertTEV(string file, DataModel.MeasurementTask task, DataModel.PrpdSource source, DateTime time, Dictionary<PDType, byte> pdexpert, SignalSource signalSource, string niose, Weather weather = Weather.Unknown, ZaltadexGpsInfo gps = default(ZaltadexGpsInfo))
        {
            // The serial number is read before the task swap below, so it comes from the task
            // passed in. The position code and name come from the swapped task.
            var sn = task?.GetParam("SN");

            // For a noise task that has an owner, the first finished Default sibling replaces it.
            // If there is none, the noise task is kept.
            if (signalSource == SignalSource.BackgroundNoise && task != null && task.Type == DataModel.TaskType.Noise && task.Owner !=null)
            {
                var subtask = task.Owner.Subs.FirstOrDefault(s => s.Type == DataModel.TaskType.Default && s.IsDone);
                if (subtask != null)
                    task = subtask;
            }

            DatfileHeader datfileHeader = DatFileUtils.Create<DatfileHeader>();
            datfileHeader.deviceFirmwareVersion = DatFileUtils.Get4DigitVersion(VER);
            datfileHeader.deviceManufacturer = DatFileUtils.ToUnicode(MAN, 32);
            datfileHeader.deviceModel = DatFileUtils.ToUnicode(MOD, 32);
            datfileHeader.deviceSerialNo = DatFileUtils.ToASCIIBytes(sn, 32);
            datfileHeader.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            datfileHeader.frequency = FloatMarshal.ToBytes((float)source.Matrix.Freq);
            // Humidity and temperature are written as 0xFF bytes; no measured value is used.
            datfileHeader.humidity = 0xFF;
            datfileHeader.temperature = BFF4();
            // The count matches the single amplitude pattern written below.
            datfileHeader.patternCount = 1;
            datfileHeader.standardVersion = DatFileUtils.Get4DigitVersion(VER);
            datfileHeader.weather = (byte)weather;
            DatFileUtils.Fill(datfileHeader.reserved, 0xFF);

            TEVAmplitude amplitude = DatFileUtils.Create<TEVAmplitude>();
            amplitude.amplitudeUnit = (byte)AmplitudeUnit.dBmV;
            amplitude.channel = 1;
            amplitude.testPositionCode = DatFileUtils.ToASCIIBytes(task.Id, 32);
            amplitude.testPositionName = DatFileUtils.ToUnicode(task.Name, 128);
            amplitude.patternType = (byte)PatternType.TEVList;
            amplitude.dataType = (byte)DataType.Integer;
            // Fixed limits of -30 to 80 are used with the dBmV unit, whatever was measured.
            amplitude.maxLimit = FloatMarshal.ToBytes(80);
            amplitude.minLimit = FloatMarshal.ToBytes(-30);
            amplitude.signalSource = (byte)signalSource;
            amplitude.maxAmplitude = FloatMarshal.ToBytes(float.MinValue);
            // Only the struct size is counted, because no sample data follows this pattern.
            amplitude.dataLength = Marshal.SizeOf<TEVAmplitude>();
            DatFileUtils.Fill(amplitude.reserved, 0xFF);
            amplitude.linkedNoiseData = DatFileUtils.ToASCIIBytes(niose, 54);
            amplitude.GpsCoordinates = gps;
            float max = float.MinValue;
            float last = 0;

            using (RuntimePlayer player = new RuntimePlayer(file, true))
            {
                // The window covers the last ten seconds and is clamped to the file start for
                // shorter recordings. The tick comparisons below are strict, so records exactly at
                // start or end are excluded.
                DateTime start = player.Max - TimeSpan.FromSeconds(10);

                if (start < player.Min)
                {
                    start = player.Min;
                }

                DateTime end = player.Max;

                for (int i = 0; i < player.IndexKeys.Length; i++)
                {
                    if (player.IndexKeys[i] > start.Ticks && player.IndexKeys[i] < end.Ticks)
                    {
                        var bytes = player.File.Read(player.IndexKeys[i]);
                        if (bytes != null)
                        {

                            MonitorDataDescriptor des = MonitorDataDescriptor.Load(bytes);
                            // Only channel Data[0] is read. Records without pulses leave both max
                            // and last unchanged.
                            if (des != null && des.Data[0].Pulses.Count > 0)
                            {
                                var maxAmplitude = des.Data[0].Pulses.Max(p => p.ActualAmplitude);
                                if (maxAmplitude > max)
                                {
                                    max = maxAmplitude;
                                }
                                // last holds the maximum of the latest qualifying record in
                                // IndexKeys order. For example, record maxima of 12, 30 and 18
                                // give max 30 and last 18. If no record qualifies, max stays
                                // float.MinValue and last stays 0.
                                last = maxAmplitude;
                            }

                        }
                    }

                }

                amplitude.maxAmplitude = FloatMarshal.ToBytes(max);
                amplitude.amplitude = FloatMarshal.ToBytes(last);

                byte[] result = null;

                using (MemoryStream stream = new MemoryStream())
                {
                    // The layout is header, amplitude pattern, then end block. The length and CRC
                    // patch below relies on the header starting with, and the end block finishing
                    // with, four bytes that may be overwritten.
                    result = datfileHeader.Serialize();
                    stream.Write(result, 0, result.Length);
                    result = amplitude.Serialize();
                    stream.Write(result, 0, result.Length);

                    result = END().Serialize();
                    stream.Write(result, 0, result.Length);
                    result = stream.ToArray();
                }

                // The total length goes into bytes 0 to 3. The CRC32 of everything except the last
                // four bytes goes into those last four. Both use BitConverter's platform byte
                // order.
                Buffer.BlockCopy(BitConverter.GetBytes(result.Length), 0, result, 0, 4);
                Buffer.BlockCopy(BitConverter.GetBytes(CRC32.Calculate(result, result.Length - 4)), 0, result, result.Length - 4, 4);
                return result;
            }
        }

        /// <summary>
        /// Builds a two-pattern file. The first pattern is a 128 phase by 256 amplitude count grid
        /// taken from the matrix. The second is a per-cycle phase map taken from up to the first 60
        /// seconds of recorded pulses.
        /// </summary>
        public static byte[] ConvertPRPD(string file, DataModel.MeasurementTask task, DataModel.PrpdSource source, DateTime time, Dictionary<PDType, byte> pdexpert,
            SignalSource signalSource, string niose, Weather weather = Weather.Unknown,bool unlimitedPrps = false, ZaltadexGpsInfo gps = default(ZaltadexGpsInfo))
        {
            var sn = task?.GetParam("SN");
            // Band and frequency limits are read from the task passed in, before the noise swap
            // below.
            GetBand(task, out var band, out var low, out var high);

            if (signalSource == SignalSource.BackgroundNoise && task != null && task.Type == DataModel.TaskType.Noise && task.Owner != null)
            {
                var subtask = task.Owner.Subs.FirstOrDefault(s => s.Type == DataModel.TaskType.Default && s.IsDone);
                if (subtask != null)
                    task = subtask;
            }

            DatfileHeader datfileHeader = DatFileUtils.Create<DatfileHeader>();
            datfileHeader.deviceFirmwareVersion = DatFileUtils.Get4DigitVersion(VER);
            datfileHeader.deviceManufacturer = DatFileUtils.ToUnicode(MAN, 32);
            datfileHeader.deviceModel = DatFileUtils.ToUnicode(MOD, 32);
            datfileHeader.deviceSerialNo = DatFileUtils.ToASCIIBytes(sn, 32);
            datfileHeader.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            datfileHeader.frequency = FloatMarshal.ToBytes((float)source.Matrix.Freq);
            datfileHeader.humidity = 0xFF;
            datfileHeader.temperature = BFF4();
            datfileHeader.patternCount = 2;
            datfileHeader.standardVersion = DatFileUtils.Get4DigitVersion(VER);
            datfileHeader.weather = (byte)weather;
            DatFileUtils.Fill(datfileHeader.reserved, 0xFF);
            var matrix = source.Matrix;
            float min = -80;
            float max = 0;
            PatternType pattern = PatternType.PRPDList;
            PatternType prpsPattern = PatternType.PRPBList;
            AmplitudeUnit amplitudeUnit = AmplitudeUnit.dBm;
            // The default is dBm over -80..0 with the PRPD/PRPB pattern types. An HF matrix
            // instead uses mA over 0..MaxAmp with the radio pattern types, and both patterns use
            // these limits.
            if (matrix != null && matrix.IsHf)
            {
                pattern = PatternType.RadioPRPDList;
                prpsPattern = PatternType.RadioPRPBList;
                amplitudeUnit = AmplitudeUnit.mA;
                min = 0;
                max = (float)matrix.MaxAmp;
            }

            PRPD_PRPS prpd_prps = DatFileUtils.Create<PRPD_PRPS>();
            prpd_prps.amplitudeUnit = (byte)amplitudeUnit;
            prpd_prps.bandwidth = band;
            prpd_prps.channel = 1;
            prpd_prps.testPositionCode = DatFileUtils.ToASCIIBytes(task.Id, 32);
            prpd_prps.testPositionName = DatFileUtils.ToUnicode(task.Name, 128);
            prpd_prps.patternGenerationTime = DatFileUtils.ToTORROZOTime(time);
            prpd_prps.patternType = (byte)pattern;
            prpd_prps.dataType = (byte)DataType.Integer;
            prpd_prps.maxLimit = FloatMarshal.ToBytes(max);
            prpd_prps.minLimit = FloatMarshal.ToBytes(min);
            prpd_prps.signalSource = (byte)signalSource;
            // m is the number of phase bins and n the number of amplitude bins. The data block is
            // 128 × 256 × 4 = 131072 bytes plus the struct size.
            prpd_prps.m = 128;
            prpd_prps.n = 256;
            prpd_prps.dataLength = prpd_prps.m * prpd_prps.n * 4 + Marshal.SizeOf<PRPD_PRPS>();
            DatFileUtils.Fill(prpd_prps.reserved,0xFF);
            prpd_prps.linkedNoiseData = DatFileUtils.ToASCIIBytes(niose, 54);
            prpd_prps.lowerFrequency = low;
            prpd_prps.higherFrequency = high;
            prpd_prps.GpsCoordinates = gps;

            if (pdexpert != null)
            {
                // Each PDType value indexes the probability array directly. CheckPrpb is then
                // called on the array even when pdexpert is null or empty.
                foreach(var i in pdexpert)
                {
                    prpd_prps.PDTypeProbability[(int)i.Key] = i.Value;
                }
            }

            DatFileUtils.CheckPrpb(prpd_prps.PDTypeProbability);

            // Counts are indexed [phase bin, amplitude bin].
            int[,] items = new int[prpd_prps.m, prpd_prps.n];

            if (matrix.Items.Count > 0)
            {
                foreach (DevicePdMatrixItem item in matrix.Items)
                {
                    // X is first mapped from 0..Mx-1 onto 0..360 degrees. The result is then
                    // shifted by the channel shift, then by any additional shift, and then from
                    // ChannelPhase to ChannelPhaseUser when those differ.
                    var phase = ComplexPulseTools.ShiftPhase(Scale(item.X, 0, matrix.Mx - 1, 0, 360), matrix.ChannelShift);
                    if (matrix.AdditionalShift.HasValue)
                        phase = ComplexPulseTools.ShiftPhase(phase, matrix.AdditionalShift.Value);
                    if (matrix.ChannelPhase != matrix.ChannelPhaseUser)
                        phase = ComplexPulseTools.ShiftPhase(phase, matrix.ChannelPhase, matrix.ChannelPhaseUser);
                    // Math.Round rounds half to even. With Mx = 181, X = 90 gives 180°, which with
                    // no shifts gives 63.5 and lands in bin 64.
                    int prepareX = (int)Math.Round(Scale(phase, 0, 360, 0, prpd_prps.m - 1));
                    // Y is first mapped to real amplitude and then onto 0..255 within min..max.
                    // With My = 101, MinAmp = -80 and MaxAmp = 0, Y = 50 gives -40 dBm, then
                    // 127.5, which rounds to bin 128. Amplitudes outside min..max are clamped into
                    // the edge bins.
                    int prepareY = (int)Math.Round(Scale(Scale(item.Y, 0, matrix.My - 1, matrix.MinAmp, matrix.MaxAmp), min, max, 0, prpd_prps.n - 1));
                    // Several matrix items falling into one cell add their counts together.
                    items[prepareX, prepareY] += item.Count;
                }
            }


            byte[] prpdData = new byte[prpd_prps.m * prpd_prps.n * 4];
            // BlockCopy copies the grid row-major, so each phase bin's 256 amplitude counts are
            // contiguous in the output.
            Buffer.BlockCopy(items, 0, prpdData, 0, prpdData.Length);

            using (RuntimePlayer player = new RuntimePlayer(file, true))
            {
                // The cycle index is capped at the rounded frequency. At 50 Hz, indices 0 to 50
                // are kept. unlimitedPrps removes the cap.
                int mShift = (int) Math.Round(source.Matrix.Freq);
                if (unlimitedPrps)
                    mShift = int.MaxValue;
                PRPD_PRPS prpd_prpb = DatFileUtils.Create<PRPD_PRPS>();
                prpd_prpb.amplitudeUnit = (byte)amplitudeUnit;
                prpd_prpb.bandwidth = band;
                prpd_prpb.channel = 1;
                prpd_prpb.testPositionCode = DatFileUtils.ToASCIIBytes(task.Id, 32);
                prpd_prpb.testPositionName = DatFileUtils.ToUnicode(task.Name, 128);
                prpd_prpb.patternGenerationTime = DatFileUtils.ToTORROZOTime(time);
                prpd_prpb.patternType = (byte)prpsPattern;
                prpd_prpb.dataType = (byte)DataType.Float;
                prpd_prpb.maxLimit = FloatMarshal.ToBytes(max);
                prpd_prpb.minLimit = FloatMarshal.ToBytes(min);
                prpd_prpb.signalSource = (byte)signalSource;
                prpd_prpb.m = 128;
                prpd_prpb.p = 0;
                // This length is computed with p = 0 and is recomputed once p is known from the
                // pulses.
                prpd_prpb.dataLength = prpd_prps.m * prpd_prpb.p * 4 + Marshal.SizeOf<PRPD_PRPS>();
                DatFileUtils.Fill(prpd_prpb.reserved, 0xFF);
                prpd_prpb.linkedNoiseData = DatFileUtils.ToASCIIBytes(niose, 54);
                prpd_prpb.lowerFrequency = low;
                prpd_prpb.higherFrequency = high;
               

                // This window covers the first 60 seconds and includes both ends, unlike the
                // strict ten-second window used in ConvertTEV.
                DateTime start = player.Min;
                DateTime end = player.Min.AddSeconds(60);
                List<Tuple<int, int, float>> dots = new List<Tuple<int, int, float>>();
                int totalSinCount = 0;
                for (int i = 0; i < player.IndexKeys.Length; i++)
                {
                    if (player.IndexKeys[i] >= start.Ticks && player.IndexKeys[i] <= end.Ticks)
                    {
                        var bytes = player.File.Read(player.IndexKeys[i]);
                        if (bytes != null)
                        {

                            MonitorDataDescriptor des = MonitorDataDescriptor.Load(bytes);
                            if (des != null)
                            {
                                int sinCount = des.Data[0].SinCount;
                                int sinIndex = -1;
                                foreach (BriefPulse pulse in des.Data[0].Pulses)
                                {
                                    // Turns the record-local cycle number into a running index
                                    // across records. For example, with sinCount 10, NumOfPart 1
                                    // and totalSinCount 0, a pulse with SinCount 13 gets index 3.
                                    // In the next record, with totalSinCount 10, SinCount 12 gives
                                    // 12.
                                    sinIndex = pulse.SinCount - (sinCount * des.NumOfPart) + totalSinCount;

                                    // The first pulse past the cap ends this record. The check
                                    // after the loop then stops reading further records as well.
                                    if (sinIndex > mShift)
                                        break;

                                    // The cast truncates instead of rounding. For example, 180°
                                    // gives 63.5, which becomes bin 63.
                                    var j = (int)Scale(pulse.Phase, 0, 360, 0, prpd_prpb.m - 1);

                                    dots.Add(new Tuple<int, int, float>(sinIndex, j, pulse.ActualAmplitude));
                                }

                                // The counter grows only after every pulse of the record is
                                // placed, so the next record's indices continue from here.
                                totalSinCount += sinCount;

                                if (sinIndex > mShift)
                                    break;
                            }

                        }
                    }
                }
                // p is the highest cycle index plus one, or 0 when no pulse was read, which leaves
                // an empty data block.
                prpd_prpb.p = dots.Count == 0 ? 0 : dots.Max(i => i.Item1) + 1;
                prpd_prpb.dataLength = prpd_prps.m * prpd_prpb.p * 4 + Marshal.SizeOf<PRPD_PRPS>();

                if (pdexpert != null)
                {
                    foreach (var i in pdexpert)
                    {
                        prpd_prpb.PDTypeProbability[(int)i.Key] = i.Value;
                    }
                }

                DatFileUtils.CheckPrpb(prpd_prpb.PDTypeProbability);

                // Every cell starts at min, so a cycle and phase with no pulse carries the floor
                // amplitude.
                float[,] prpsCells = new float[prpd_prpb.p, prpd_prpb.m];

                for (int sindex = 0; sindex < prpd_prpb.p; sindex++)
                {
                    for (int amp = 0; amp < prpd_prpb.m; amp++)
                        prpsCells[sindex, amp] = min;
                }

                foreach (var i in dots)
                {
                    var sindex = i.Item1;
                    var amp = i.Item2;
                    if (sindex >= prpd_prpb.p)
                        break;
                    // When two pulses hit the same cycle and phase bin, the later one overwrites
                    // the earlier one.
                    prpsCells[sindex, amp] = i.Item3;
                }

                byte[] prpsData = new byte[prpd_prpb.m * prpd_prpb.p * 4];
                // The data is row-major by cycle, giving one row of 128 phase values per cycle.
                Buffer.BlockCopy(prpsCells, 0, prpsData, 0, prpsData.Length);

                byte[] result = null;
                using (MemoryStream stream = new MemoryStream())
                {
                    // The layout is header, PRPD struct, count grid, PRPS struct, cycle data, end
                    // block, followed by the same length and CRC patch used in ConvertTEV.
                    result = datfileHeader.Serialize();
                    stream.Write(result, 0, result.Length);
                    result = prpd_prps.Serialize();
                    stream.Write(result, 0, result.Length);
                    stream.Write(prpdData, 0, prpdData.Length);
                    result = prpd_prpb.Serialize();
                    stream.Write(result, 0, result.Length);
                    stream.Write(prpsData, 0, prpsData.Length);
                    result = END().Serialize();
                    stream.Write(result, 0, result.Length);
                    result = stream.ToArray();
                }

                Buffer.BlockCopy(BitConverter.GetBytes(result.Length), 0, result, 0, 4);
                Buffer.BlockCopy(BitConverter.GetBytes(CRC32.Calculate(result, result.Length - 4)), 0, result, result.Length - 4, 4);
                return result;
            }
        }

        /// <summary>
        /// Reads the BAND, LOW and HIGH task parameters. LOW and HIGH are parsed as whole numbers
        /// and stored as float bytes.
        /// </summary>
        private static void GetBand(DataModel.MeasurementTask task, out byte band, out byte[] low, out byte[] high)
        {
            try
            {
                band = 0xFF;
                low = BFF4();
                high = BFF4();

                var bandraw = task.GetParam("BAND");
                var lowraw = task.GetParam("LOW");
                var highraw = task.GetParam("HIGH");
                // If any one of the three parameters is null or empty, all three outputs keep
                // their 0xFF values.
                if (string.IsNullOrEmpty(bandraw) || string.IsNullOrEmpty(lowraw) || string.IsNullOrEmpty(highraw))
                {
                    return;
                }
                band = System.Convert.ToByte(bandraw);
                low = FloatMarshal.ToBytes(System.Convert.ToInt32(lowraw));
                high = FloatMarshal.ToBytes(System.Convert.ToInt32(highraw));

                // A LOW value of exactly 440000000 is written as 300000000 instead.
                if (System.Convert.ToInt32(lowraw) == 440000000)
                {
                    low = FloatMarshal.ToBytes(300000000f);
                }
            }
            catch
            {
                // Any failure, such as a null task, a non-numeric value or a BAND above 255,
                // resets all three outputs, so a half-filled result is never returned.
                band = 0xFF;
                low = BFF4();
                high = BFF4();
            }
        }

        /// <summary>
        /// Rounds a peak up to the next limit in the steps 1, 5, 10, 50, 100, 500 and 1000; 1000 or
        /// more gives 5000. The comparisons are strict, so 37 gives 50 and exactly 5.0 gives 10.
        /// Negative peaks give 1, and NaN fails every comparison and gives 5000.
        /// </summary>
        public static double GetMaxLimit(double peak)
        {
            int max = 0;

            if (peak < 1.0)
                max = 1;
            else if (peak < 5.0)
                max = 5;
            else if (peak < 10.0)
                max = 10;
            else if (peak < 50.0)
                max = 50;
            else if (peak < 100.0)
                max = 100;
            else if (peak < 500.0)
                max = 500;
            else if (peak < 1000.0)
                max = 1000;
            else
                max = 5000;

            return max;
        }

        /// <summary>
        /// Builds up to four patterns: features, phase-resolved pulses, a fly-time scatter and,
        /// when a matching .mswf file exists, a waveform. The recording is read once to feed both
        /// the fly-time matrix and the amplitude limit that is shared by all patterns.
        /// </summary>
        public static byte[] ConvertAC(string file, DataModel.MeasurementTask task, DataModel.PrpdSource source, DateTime time, Dictionary<PDType, byte> pdexpert, SignalSource signalSource, string niose, Weather weather = Weather.Unknown, ZaltadexGpsInfo gps = default(ZaltadexGpsInfo))
        {
            var sn = task?.GetParam("SN");
            GetBand(task, out var band, out var low, out var high);

            if (signalSource == SignalSource.BackgroundNoise && task != null && task.Type == DataModel.TaskType.Noise && task.Owner != null)
            {
                var subtask = task.Owner.Subs.FirstOrDefault(s => s.Type == DataModel.TaskType.Default && s.IsDone);
                if (subtask != null)
                    task = subtask;
            }

            DatfileHeader datfileHeader = DatFileUtils.Create<DatfileHeader>();
            datfileHeader.deviceFirmwareVersion = DatFileUtils.Get4DigitVersion(VER);
            datfileHeader.deviceManufacturer = DatFileUtils.ToUnicode(MAN, 32);
            datfileHeader.deviceModel = DatFileUtils.ToUnicode(MOD, 32);
            datfileHeader.deviceSerialNo = DatFileUtils.ToASCIIBytes(sn, 32);
            datfileHeader.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            datfileHeader.frequency = FloatMarshal.ToBytes((float)source.Matrix.Freq);
            datfileHeader.humidity = 0xFF;
            datfileHeader.temperature = BFF4();
            // The count covers four patterns. It is reduced to three further down when no waveform
            // file exists.
            datfileHeader.patternCount = 4;
            datfileHeader.standardVersion = DatFileUtils.Get4DigitVersion(VER);
            datfileHeader.weather = (byte)weather;
            DatFileUtils.Fill(datfileHeader.reserved, 0xFF);

            byte type = 0xFF;
            ACFeaturePattern featurePattern = DatFileUtils.Create<ACFeaturePattern>();
            float max = 5000;
            float min = 0;
            byte amp = (byte) AmplitudeUnit.mA;
            // HFCT keeps sensor type 0xFF with mA over 0..5000. Every other measurement type uses
            // sensor type 0x01 with dBuV over -20..100.
            if (source.Matrix.MeasurementType != JalvaRel.Data.MeasurementType.HFCT)
            {
                type = 0x01;
                amp = (byte)AmplitudeUnit.dBuV;
                min = -20;
                max = 100;
            }
            featurePattern.amplitudeUnit = amp;
            featurePattern.bandwidth = band;
            featurePattern.channel = 1;
            featurePattern.testPositionCode = DatFileUtils.ToASCIIBytes(task.Id, 32);
            featurePattern.testPositionName = DatFileUtils.ToUnicode(task.Name, 128);
            featurePattern.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            featurePattern.frequency = datfileHeader.frequency;
            featurePattern.patternType = (byte)PatternType.ACList;
            featurePattern.dataType = (byte)DataType.Float;
            featurePattern.maxLimit = FloatMarshal.ToBytes(max);
            featurePattern.minLimit = FloatMarshal.ToBytes(min);
            featurePattern.signalSource = (byte)signalSource;
            // The feature pattern carries four values: peak, RMS, F1 and F2.
            featurePattern.n = 4;
            featurePattern.sensorType = type;
            featurePattern.dataLength = Marshal.SizeOf<ACFeaturePattern>();
            featurePattern.linkedNoiseData = DatFileUtils.ToASCIIBytes(niose, 54);
            featurePattern.lowerFrequency = low;
            featurePattern.higherFrequency = high;
            featurePattern.GpsCoordinates = gps;
            DatFileUtils.Fill(featurePattern.reserved, 0xFF);

            if (pdexpert != null)
            {
                foreach (var i in pdexpert)
                {
                    featurePattern.PDTypeProbability[(int)i.Key] = i.Value;
                }
            }

            DatFileUtils.CheckPrpb(featurePattern.PDTypeProbability);

            ACPhasePattern phasePattern = DatFileUtils.Create<ACPhasePattern>();
            phasePattern.amplitudeUnit = amp;
            phasePattern.channel = 1;
            phasePattern.testPositionCode = DatFileUtils.ToASCIIBytes(task.Id, 32);
            phasePattern.testPositionName = DatFileUtils.ToUnicode(task.Name, 128);
            phasePattern.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            phasePattern.patternType = (byte)PatternType.ACShape;
            phasePattern.dataType = (byte)DataType.Float;
            phasePattern.maxLimit = FloatMarshal.ToBytes(max);
            phasePattern.minLimit = FloatMarshal.ToBytes(min);
            phasePattern.signalSource = (byte)signalSource;
            // This first n is the sum of the item counts. It is recomputed from the written bytes
            // below and gives the same value.
            phasePattern.n = source.Matrix.Items.Count > 0 ? source.Matrix.Items.Sum(i => i.Count) : 0;
            phasePattern.sensorType = type;
            phasePattern.dataLength = Marshal.SizeOf<ACPhasePattern>() + 2 * phasePattern.n * 4;
            phasePattern.GpsCoordinates = gps;
            DatFileUtils.Fill(phasePattern.reserved, 0xFF);


            if (pdexpert != null)
            {
                foreach (var i in pdexpert)
                {
                    phasePattern.PDTypeProbability[(int)i.Key] = i.Value;
                }
            }

            DatFileUtils.CheckPrpb(phasePattern.PDTypeProbability);

            var items = new byte[0];
            using (MemoryStream stream = new MemoryStream())
            {
                foreach (var i in source.Matrix.Items)
                {
                    // The phase here is the raw X scaled to 0..360 degrees, without the channel
                    // shifts applied in ConvertPRPD.
                    float phase = (float) Scale(i.X, 0, source.Matrix.Mx - 1, 0, 360);
                    float phaseamp = (float)Scale(i.Y, 0, source.Matrix.My - 1, source.Matrix.MinAmp, source.Matrix.MaxAmp);
                    // Each matrix item is expanded into Count identical phase/amplitude float
                    // pairs of 8 bytes each. For example, items with counts 3 and 2 produce 5
                    // pairs, or 40 bytes.
                    for (int j = 0; j < i.Count; j++)
                    {
                        stream.Write(BitConverter.GetBytes(phase),0, 4);
                        stream.Write(BitConverter.GetBytes(phaseamp),0, 4);
                    }
                }
                items = stream.ToArray();
            }
            phasePattern.n = items.Length / 8;
            phasePattern.dataLength = Marshal.SizeOf<ACPhasePattern>() + 2 * phasePattern.n * 4;



            // maxSignal starts at the unit's lower limit, so without data it stays 0 or -20 before
            // rounding.
            double maxSignal = min;
            FlyTimeMatrix flyTimeMatrix = new FlyTimeMatrix();
            using (RuntimePlayer player = new RuntimePlayer(file, true))
            {
                ACCalculator.ACResult res = null;

                // Every record is read; there is no time window here.
                for (int i = 0; i < player.IndexKeys.Length; i++)
                {
                    var bytes = player.File.Read(player.IndexKeys[i]);
                    if (bytes != null)
                    {
                        MonitorDataDescriptor mdata = MonitorDataDescriptor.Load(bytes);
                        if (mdata != null && mdata.Data.Count != 0)
                        {
                            // Every record with data is added to the fly-time matrix, whether or
                            // not it contributes to maxSignal.
                            flyTimeMatrix.Append(mdata.Data[0]);
                            // The first record for which TryCalculate succeeds fixes res, and its
                            // Peak seeds maxSignal. Later records only raise maxSignal by their
                            // largest pulse amplitude. Records read before that success add
                            // nothing to maxSignal.
                            if (res == null)
                            {
                                res = ACCalculator.TryCalculate(mdata.Data[0], null);
                                if (res != null)
                                {
                                    if (res.Peak > maxSignal)
                                        maxSignal = res.Peak;
                                }
                            }
                            else
                            {
                                if (mdata.Data[0].Pulses.Count > 0)
                                    maxSignal = Math.Max(maxSignal, mdata.Data[0].Pulses.Max(p => p.ActualAmplitude));
                            }
                        }

                    }

                }

                // The peak is rounded up to a display limit. For example, 37 gives 50, and an
                // empty recording (0 or -20) gives 1. This value replaces the maxLimit of the
                // feature, phase, fly and waveform patterns.
                maxSignal = GetMaxLimit(maxSignal);
                featurePattern.maxLimit = FloatMarshal.ToBytes((float)maxSignal);

                // Without a calculator result, the peak, RMS, F1 and F2 fields keep the values
                // given by Create.
                if (res != null)
                {
                    featurePattern.signalPeak = FloatMarshal.ToBytes((float)res.Peak);
                    featurePattern.signalRMS = FloatMarshal.ToBytes((float)res.Rms);
                    featurePattern.signalF1 = FloatMarshal.ToBytes((float)res.P50);
                    featurePattern.signalF2 = FloatMarshal.ToBytes((float)res.P100);
                }
            }

            phasePattern.maxLimit = FloatMarshal.ToBytes((float)maxSignal);

            ACFlyPattern flyPattern = DatFileUtils.Create<ACFlyPattern>();
            flyPattern.amplitudeUnit = amp;
            flyPattern.channel = 1;
            flyPattern.testPositionCode = DatFileUtils.ToASCIIBytes(task.Id, 32);
            flyPattern.testPositionName = DatFileUtils.ToUnicode(task.Name, 128);
            flyPattern.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
            flyPattern.patternType = (byte)PatternType.ACFly;
            flyPattern.dataType = (byte)DataType.Float;
            flyPattern.maxLimit = FloatMarshal.ToBytes(max);
            flyPattern.minLimit = FloatMarshal.ToBytes(min);
            flyPattern.signalSource = (byte)signalSource;
            flyPattern.n = phasePattern.n;
            flyPattern.sensorType = type;
            flyPattern.dataLength = Marshal.SizeOf<ACPhasePattern>() + 2 * phasePattern.n * 4;
            flyPattern.intervalUnit = (byte)TimeUnit.uS;
            flyPattern.GpsCoordinates = gps;
            DatFileUtils.Fill(flyPattern.reserved, 0xFF);
            // This overrides the maxLimit set a few lines above with the rounded signal limit.
            flyPattern.maxLimit = FloatMarshal.ToBytes((float)maxSignal);

            if (pdexpert != null)
            {
                foreach (var i in pdexpert)
                {
                    flyPattern.PDTypeProbability[(int)i.Key] = i.Value;
                }
            }

            DatFileUtils.CheckPrpb(flyPattern.PDTypeProbability);

            int index = 0;
            var flytime = new byte[0];
            using (MemoryStream stream = new MemoryStream())
            {
                // Cell indices are mapped onto the matrix axis ranges. An axis of length 1 makes
                // Scale divide by zero, and every value on it becomes the axis minimum.
                var xlen = flyTimeMatrix.Matrix.GetLength(0);
                var ylen = flyTimeMatrix.Matrix.GetLength(1);
                for (int i = 0; i < xlen; i++)
                {
                    float phase = (float) Scale(i, 0, xlen - 1, flyTimeMatrix.MinX, flyTimeMatrix.MaxX);
                    for (int j = 0; j < ylen; j++)
                    {
                        float phaseamp = (float) Scale(j, 0, ylen - 1, flyTimeMatrix.MinY, flyTimeMatrix.MaxY);
                        if (flyTimeMatrix.Matrix[i, j] > 0)
                        {
                            // A cell with count k writes k identical pairs. index counts all
                            // pairs, so n equals the number of 8-byte entries.
                            for (int k = 0; k < flyTimeMatrix.Matrix[i, j]; k++)
                            {
                                stream.Write(BitConverter.GetBytes(phase),0, 4);
                                stream.Write(BitConverter.GetBytes(phaseamp),0, 4);
                                index++;
                            }
                        }
                    }
                }
                flytime = stream.ToArray();
            }
            // The length is recomputed from the bytes actually written.
            flyPattern.dataLength = Marshal.SizeOf<ACPhasePattern>() + flytime.Length;
            flyPattern.n = index;


            // The waveform file must sit next to the source file with the same name and the .mswf
            // extension.
            var waveformFile = Path.ChangeExtension(file, "mswf");
            ACWaveform waveform = new ACWaveform();
            byte[] signals = null;

            // Without a waveform file, the pattern count drops to three, and the waveform struct
            // stays at its default and is never written.
            if (!File.Exists(waveformFile))
                datfileHeader.patternCount--;
            else
            {
                WaveformFile wfile = WaveformFile.Parse(File.ReadAllBytes(waveformFile));

                waveform = DatFileUtils.Create<ACWaveform>();
                waveform.amplitudeUnit = amp;
                waveform.channel = 1;
                waveform.testPositionCode = DatFileUtils.ToASCIIBytes(task.Id, 32);
                waveform.testPositionName = DatFileUtils.ToUnicode(task.Name, 128);
                waveform.fileGenerationTime = DatFileUtils.ToTORROZOTime(time);
                waveform.patternType = (byte)PatternType.ACWave;
                waveform.dataType = (byte)DataType.Float;
                waveform.maxLimit = FloatMarshal.ToBytes(max);
                waveform.minLimit = FloatMarshal.ToBytes(min);
                waveform.signalSource = (byte)signalSource;
                // Samples are written as n 4-byte values, and dataLength counts them that way.
                waveform.n = wfile.Samples.Length;
                waveform.sensorType = type;
                waveform.dataLength = Marshal.SizeOf<ACWaveform>() + waveform.n * 4;
                DatFileUtils.Fill(waveform.reserved, 0xFF);
                // The sampling rate is cast to Int64, which drops any fractional part.
                waveform.sampleRate = (Int64) wfile.Header.SamplingRate;
                waveform.GpsCoordinates = gps;
                waveform.maxLimit = FloatMarshal.ToBytes((float)maxSignal);

                if (pdexpert != null)
                {
                    foreach (var i in pdexpert)
                    {
                        waveform.PDTypeProbability[(int)i.Key] = i.Value;
                    }
                }

                DatFileUtils.CheckPrpb(waveform.PDTypeProbability);
                signals = new byte[wfile.Samples.Length * 4];
                Buffer.BlockCopy(wfile.Samples, 0, signals, 0, signals.Length);
            }

            byte[] result = null;
            using (MemoryStream stream = new MemoryStream())
            {
                // The layout is header, features, phase struct with its pairs, fly struct with its
                // pairs, the optional waveform struct with its samples, and finally the end block.
                result = datfileHeader.Serialize();
                stream.Write(result, 0, result.Length);
                result = featurePattern.Serialize();
                stream.Write(result, 0, result.Length);
                result = phasePattern.Serialize();
                stream.Write(result, 0, result.Length);
                stream.Write(items, 0, items.Length);
                result = flyPattern.Serialize();
                stream.Write(result, 0, result.Length);
                stream.Write(flytime, 0, flytime.Length);
                if (signals != null)
                {
                    result = waveform.Serialize();
                    stream.Write(result, 0, result.Length);
                    stream.Write(signals, 0, signals.Length);
                }
                result = END().Serialize();
                stream.Write(result, 0, result.Length);
                result = stream.ToArray();
            }

            // The same length and CRC patch as in the other converters is applied after the
            // optional waveform is included.
            Buffer.BlockCopy(BitConverter.GetBytes(result.Length), 0, result, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(CRC32.Calculate(result, result.Length - 4)), 0, result, result.Length - 4, 4);

            return result;
        }

        /// <summary>
        /// Builds the end block with its reserved bytes set to 0xFF. Its last four bytes are
        /// overwritten with the CRC after serialization.
        /// </summary>
        private static DatFileEnd END()
        {
            DatFileEnd end = DatFileUtils.Create<DatFileEnd>();
            DatFileUtils.Fill(end.reserved, 0xFF);
            return end;
        }

    }
}
