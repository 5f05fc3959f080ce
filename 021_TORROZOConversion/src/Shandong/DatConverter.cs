/*
 * Loads DAT files through DatFileParser and converts their blocks into a PdChannelCollection with
 * one channel at index 0. HF and UHF PRPD blocks are decoded, folded to 64 phase columns by
 * ShrinkTo, and added as one DevicePdMatrix each. AC phase blocks, stored as phase/amplitude
 * pairs, are binned into a histogram matrix. Thresholds come from the first Setting whose Type and
 * Unit match the block header. GetPduClass skips parsing and reads the class code byte straight
 * from the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using JalvaRel.Data;
using Ionic.Zip;
using netExtensionLib.Xml;

namespace TORROZO.Conversion.Shandong
{
    public static class DatConverter
    {
        /// <summary>
        /// Offset of the last byte of the unmanaged DatfileHeader layout, where GetPduClass expects
        /// the class code.
        /// </summary>
        public static readonly int CLASSINDEX = Marshal.SizeOf<DatfileHeader>()-1;

        /// <summary>
        /// The path and byte-array overloads both ask the parser not to throw, and dispose the
        /// stream they create.
        /// </summary>
        public static DatFile GetFile(string path)
        {
            using (var fss = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return DatFileParser.Parse(fss, false);
            }
        }

        public static DatFile GetFile(byte[] data)
        {
            using (var fss = new MemoryStream(data))
            {
                return DatFileParser.Parse(fss, false);
            }
        }

        /// <summary>
        /// This is the only overload that lets the caller choose throwing behaviour. The stream is
        /// not disposed here, so the caller keeps ownership.
        /// </summary>
        public static DatFile GetFile(Stream stream,bool throwException=false)
        {

            return DatFileParser.Parse(stream, throwException);
        }
        /// <summary>
        /// Same clamped linear map as elsewhere: NaN or infinity (for example min equal to max)
        /// gives minScale, and results outside the target range are clamped to its ends.
        /// </summary>
        private static double Scale(double value, double min, double max, double minScale, double maxScale)
        {

            var scaled = minScale + (value - min) / (max - min) * (maxScale - minScale);
            
            if (double.IsNaN(scaled) || double.IsInfinity(scaled))
            {
                return minScale;
            }

            if (scaled < minScale)
            {
                return minScale;
            }

            if (scaled > maxScale)
            {
                return maxScale;
            }
            return scaled;
        }

        /// <summary>
        /// Folds the first axis from mx columns into nmx columns, summing counts, while keeping the
        /// second axis unchanged. Each source value is truncated to int before it is added.
        /// </summary>
        private static int[,] ShrinkTo(double[,] prpd, int nmx,bool cleanup)
        {
            var mx = prpd.GetLength(0);
            var my = prpd.GetLength(1);

            var result = new int[nmx, my];
            var shrinkTo = nmx-1;
            var maxX = mx-1;
            for (int x = 0; x < mx; x++)
            {
                for (int y = 0; y < my; y++)
                {
                    if (prpd[x, y] > 0)
                    {
                        // Maps a source column to its target column by rounding. With mx = 128 and
                        // nmx = 64, x = 1 gives 0.496 → 0, x = 2 gives 0.992 → 1, and x = 127
                        // gives 63. If mx is 1, the division is NaN and everything lands in column
                        // 0.
                        int xx = (int) Math.Round(Scale(x, 0, maxX, 0, shrinkTo));

                        result[xx, y] += (int) (prpd[x, y]);
                    }
                }
            }

            // Finds the lowest and highest populated rows. For an empty result the difference
            // overflows in unchecked arithmetic to 1, which also triggers the wipe, but the matrix
            // is already empty.
            var mn = int.MaxValue;
            var mxx = int.MinValue;
            for (int x = 0; x < nmx; x++)
            {
                for (int y = 0; y < my; y++)
                {
                    if (result[x, y] > 0)
                    {
                        if (y > mxx)
                        {
                            mxx = y;
                        }

                        if (y < mn)
                        {
                            mn = y;
                        }
                    }
                }
            }

            // With cleanup on, a pattern spanning fewer than 5 rows is discarded entirely.
            // Populated rows 40..43 (span 3) are wiped, while rows 40..45 (span 5) are kept. The
            // non-short-circuit & evaluates both sides, with the same result as &&.
            if ((Math.Abs(mxx - mn) < 5) & cleanup)
            {
                for (int x = 0; x < nmx; x++)
                {
                    for (int y = 0; y < my; y++)
                    {
                        result[x, y] = 0;
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Convenience overload that discards the amplitude unit and the PRPD/PRPS flag.
        /// </summary>
        public static PdChannelCollection<IComplexPulse> PdDeviceFromDatFile(DatFile file, IEnumerable<Setting> settings,string man=null,bool cleanup=true)
        {
            AmplitudeUnit amp;
            bool pulse;
            return PdDeviceFromDatFile(file, settings, out amp, out pulse,man,cleanup);
        }

        /// <summary>
        /// The out values keep their defaults (dB, false) unless a block sets them, and the last
        /// handled block wins. Any exception makes the whole result null, even though the out
        /// values may already have been changed.
        /// </summary>
        public static PdChannelCollection<IComplexPulse> PdDeviceFromDatFile(DatFile file, IEnumerable<Setting> settings, out AmplitudeUnit ampUnit, out bool hasPrpdPrps,string man=null,bool cleanup=true)
        {
            hasPrpdPrps = false;
            ampUnit = AmplitudeUnit.dB;
            try
            {
                var mx = 128;
                var my = 128;

                var device = new PdChannelCollection<IComplexPulse>();
                device.Matrix = new MatrixCollection(device);
                // Period is the reciprocal of the header frequency: 50 gives 0.02, and 0 gives
                // infinity.
                device.Period = 1.0/FloatMarshal.ToFloat(file.Header.frequency);
                var channel = new PdChannel<IComplexPulse>(0, device) { IsHF = false, IsEnabled = true };
                // The channel is added before the blocks are read, and each handled block
                // overwrites its IsHF, so the last one decides.
                device.Add(0,channel);

                foreach (var block in file.Blocks)
                {
                    switch (block.Type)
                    {
                        // Only HF and UHF PRPD blocks and AC phase blocks are converted; all other
                        // pattern types are skipped.
                        case PatternType.HF_PRPD:
                        case PatternType.UHF_PRPD:

                            if (block.Header is PRPD_PRPS header)
                            {
                                hasPrpdPrps = true;
                                ampUnit = (AmplitudeUnit) header.amplitudeUnit;
                                // With null settings the lookup is skipped and the matrix gets no
                                // threshold.
                                var setting = settings?.FirstOrDefault(s =>s.Type==header.patternType && s.Unit==header.amplitudeUnit);
                                channel.IsHF = block.Type==PatternType.HF_PRPD;
                                var min = FloatMarshal.ToFloat(header.minLimit);
                                var max = FloatMarshal.ToFloat(header.maxLimit);
                                // The block is decoded as header.m by header.n, then folded to 64
                                // phase columns; with cleanup on, narrow patterns may come back
                                // empty.
                                var prpd = ShrinkTo(DatFileBlock.Parse(header.m, header.n, block.Data, (DataType) header.dataType),64,cleanup);
                                mx = prpd.GetLength(0);
                                my = prpd.GetLength(1);
                                // Same "nothing seen" value as in the other converters: an empty
                                // matrix ends with an amplitude clamped to MinAmp.
                                var amplitude = double.MinValue;
                                var pdMatrix = new DevicePdMatrix(device.Matrix)
                                {
                                    ChannelPhase =
                                        ChannelPhase.A,
                                    RatedVoltage = 110.0,
                                    Freq = FloatMarshal.ToFloat(file.Header.frequency),
                                    Sens = 1.0,
                                    IsEnabled = true,
                                    Channel = 0,
                                    MeasurementLenght = 1.0,
                                    IsHf = channel.IsHF,
                                    MaxAmp = max,
                                    MinAmp = min,
                                    Mx = mx,
                                    My = my,
                                    Usage =block.Type==PatternType.HF_PRPD?ExpertUsage.Hf:ExpertUsage.Uhf,
                                    Amplitude = amplitude,
                                    Q02mV = amplitude,
                                };
                                // Only Amp, AmpFloating and Count are carried over; Gap is not
                                // used.
                                if (setting != null)
                                {
                                    pdMatrix.Threshold = new ExpertThreshold()
                                    {
                                        Amp = setting.Amp,
                                        AmpExtra = setting.AmpFloating,
                                        Count = setting.Count,
                                    };
                                }
                                for (int x = 0; x < mx; x++)
                                {
                                    for (int y = 0; y < my; y++)
                                    {
                                        if (prpd[x, y] > 0)
                                        {
                                            if (y > amplitude)
                                            {
                                                amplitude = y;
                                            }

                                            pdMatrix.Items.Add(new DevicePdMatrixItem()
                                            {
                                                X = x,
                                                Y = y,
                                                Count = prpd[x, y],
                                            });
                                        }
                                    }
                                }

                                // Maps the highest populated row onto the header's min/max limits.
                                // When my is 128, row 127 gives MaxAmp and row 0 gives MinAmp.
                                // Q02mV receives the same value, with no unit factor.
                                amplitude = Scale(amplitude, 0, my - 1, pdMatrix.MinAmp, pdMatrix.MaxAmp);
                                pdMatrix.Amplitude = amplitude;
                                pdMatrix.Q02mV = amplitude;


                                device.Matrix.Add(pdMatrix);
                                
                            }

                            break;

                        // AC phase blocks do not set hasPrpdPrps, and channel.IsHF is forced to
                        // false.
                        case PatternType.AC_Phase:
                            
                            if (block.Header is ACPhasePattern acPhase)
                            {
                                ampUnit = (AmplitudeUnit) acPhase.amplitudeUnit;
                                var setting = settings?.FirstOrDefault(s => s.Type == acPhase.patternType && s.Unit == acPhase.amplitudeUnit);
                                channel.IsHF = false;
                        
                                // The payload is a flat list of alternating phase and amplitude
                                // values. An odd count makes data[i + 1] throw, and the outer
                                // catch then returns null for the whole device.
                                var data=DatFileBlock.ParseArray(block.Data, (DataType)acPhase.dataType);

                                // First pass finds the amplitude range only; it becomes both
                                // MinAmp/MaxAmp and the scale for the histogram rows.
                                var dMin=double.MaxValue;
                                var dMax = double.MinValue;
                                for (var i = 0; i < data.Length; i += 2)
                                {
                                    var x = data[i];
                                    var y = data[i + 1];
                                    if (y > dMax)
                                    {
                                        dMax = y;
                                    }

                                    if (y < dMin)
                                    {
                                        dMin = y;
                                    }
                                }

                                var amplitude =  dMax;

                                // Mx and My are whatever mx and my hold at this point: 128 each,
                                // unless an earlier PRPD block in the same file replaced them with
                                // its dimensions.
                                var pdMatrix = new DevicePdMatrix(device.Matrix)
                                {
                                    ChannelPhase =
                                        ChannelPhase.A,
                                    RatedVoltage = 110.0,
                                    Freq = FloatMarshal.ToFloat(file.Header.frequency),
                                    Sens = 1.0,
                                    IsEnabled = true,
                                    Channel = 0,
                                    MeasurementLenght = 1.0,
                                    IsHf = channel.IsHF,
                                    MaxAmp = dMax,
                                    MinAmp = dMin,
                                    Mx = mx,
                                    My = my,
                                    Usage = acPhase.amplitudeUnit==(byte)AmplitudeUnit.mV?ExpertUsage.Ie:ExpertUsage.Corona,
                                    Amplitude = amplitude,
                                    Q02mV = amplitude,
                                };
                                // Amplitude units other than dBuV and mV leave MeasurementType at
                                // its default.
                                switch ((AmplitudeUnit)acPhase.amplitudeUnit)
                                {
                                    case AmplitudeUnit.dBuV:
                                        pdMatrix.MeasurementType = MeasurementType.ACO_dBmkV;
                                        break;
                                    case AmplitudeUnit.mV:
                                        pdMatrix.MeasurementType = MeasurementType.ACO_mV;
                                        break;
                                }
                                if (setting != null)
                                {
                                    pdMatrix.Threshold = new ExpertThreshold()
                                    {
                                        Amp = setting.Amp,
                                        AmpExtra = setting.AmpFloating,
                                        Count = setting.Count,
                                    };
                                }

                                var frames=new int[mx,my];

                                for (var i = 0; i < data.Length; i += 2)
                                {
                                    var x = data[i];
                                    var y = data[i + 1];
                                    // Phase 0..360 maps onto columns 0..mx-1; with mx = 128, 90°
                                    // gives 31.75 → 32, and values outside 0..360 are clamped.
                                    // Amplitudes map from dMin..dMax onto rows. If all amplitudes
                                    // are equal, the range is zero, Scale returns 0 and every pair
                                    // lands in row 0.
                                    int xx=(int) Math.Round(Scale(x, 0, 360, 0, mx-1));
                                    int yy=(int) Math.Round(Scale(y, dMin, dMax, 0, my -1));
                                    
                                    frames[xx,yy]++;
                                }
                                for (int x = 0; x < mx; x++)
                                {
                                    for (int y = 0; y < my; y++)
                                    {
                                        if (frames[x,y] > 0)
                                        {
                                            

                                            pdMatrix.Items.Add(new DevicePdMatrixItem()
                                            {
                                                X = x,
                                                Y = y,
                                                Count = frames[x,y],
                                            });
                                        }
                                    }
                                }

                                device.Matrix.Add(pdMatrix);
                        
                            }

                            break;
                    }
                }

                return device;
            }
            catch 
            {
                return null;
            }
        }

        /// <summary>
        /// file is set to null first, so it stays null if loading throws. No settings are passed,
        /// so the matrices carry no thresholds.
        /// </summary>
        public static PdChannelCollection<IComplexPulse> GetPdDevice(string path,out DatFile file,bool cleanup=true)
        {
            file = null;
            try
            {
                file = GetFile(path);
                return PdDeviceFromDatFile(file, null,null,cleanup);
            }
            catch 
            {
                return null;
            }
        }

        /// <summary>
        /// Reads a single byte at CLASSINDEX without parsing the file. End of file (ReadByte
        /// returns -1), Unloaded, Undefined, codes outside the listed cases and any I/O error all
        /// give null.
        /// </summary>
        public static string GetPduClass(string path)
        {
            try
            {
                using (var fss=new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    fss.Position = CLASSINDEX;
                    var res=fss.ReadByte();
                    if (res >= 0)
                    {
                        switch ((DatFileClass) res)
                        {
                            
                            case DatFileClass.Corona:
                                return "1 - corona";
                            case DatFileClass.Floating:
                                return "2 - floating potential";
                            case DatFileClass.Surface:
                                return "3 - surface discharge";
                            case DatFileClass.Internal:
                                return "4 - internal discharge";
                            case DatFileClass.Particle:
                                return "5 - particle discharge";
                            case DatFileClass.External:
                                return "6 - external disturbance";
                            case DatFileClass.Repetitive:
                                return "7 - repetitive discharge";
                            case DatFileClass.FloatingNarrow:
                                return "8 - floating narrow";
                            case DatFileClass.Unloaded:
                            case DatFileClass.Undefined:
                                return null;

                        }
                    }
                    return null;
                }
            }
            catch (Exception e)
            {
                return null;
            }
        }
    }
}
