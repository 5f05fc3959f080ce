/*
 * Reads a binary file that holds a fixed-layout header followed by one matrix, and turns it into a
 * single-channel PD device. Parse marshals the first HeaderSize bytes into Header. Depending on
 * Header.DataType it then reads an M×N int matrix into Prpd or a P×M float matrix into Prps, and
 * any failure inside it yields null. Convert must run after a successful Parse, because it reads
 * Header and Prpd. It maps the amplitude unit to HF or UHF and, when Prpd is present, adds one
 * DevicePdMatrix built from the matrix's non-zero cells.
 */
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using JalvaRel.Data;

// ReSharper disable once CheckNamespace
namespace  TORROZO.Conversion.Lorviza
{
    public class DatfileSouthern
    {

        /// <summary>
        /// Filled by Parse from the leading HeaderSize bytes; Convert and both unit mappings read
        /// AmpUnit, MinAmp and MaxAmp from it.
        /// </summary>
        public DatfileHeaderSouthern Header;

        /// <summary>
        /// Unmanaged size of the header layout, which is exactly how many bytes Parse consumes
        /// before the matrix payload begins.
        /// </summary>
        public static readonly int HeaderSize = Marshal.SizeOf(typeof(DatfileHeaderSouthern));

        /// <summary>
        /// Errors from opening the file, such as a missing path, happen outside the try in
        /// Parse(Stream), so they propagate instead of becoming null.
        /// </summary>
        public static DatfileSouthern Parse(string fileName)
        {
            using (var fs=new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return Parse(fs);
            }
        }

        /// <summary>
        /// Falls back to default(T) when the untyped overload returns null after a marshalling
        /// failure or returns an object of another type.
        /// </summary>
        private static T Deserialize<T>(byte[] data)
        {
            var deserialized = Deserialize(data, typeof(T));

            if (deserialized is T)
            {
                return (T) deserialized;
            }
            return default(T);
        }
        private static object Deserialize(byte[] data, Type type)
        {
            // The buffer is pinned so the garbage collector cannot move it while PtrToStructure
            // reads from its address; the finally releases the pin on every path, including the
            // swallowed-exception path that returns null.
            GCHandle gcHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
              return Marshal.PtrToStructure(gcHandle.AddrOfPinnedObject(),type);
            }
            catch
            {
                // ignored
            }
            finally
            {
                gcHandle.Free();
            }

            return null;
        }

        /// <summary>
        /// Linear map from [min,max] onto [minScale,maxScale], clamped to that range. For example,
        /// 95 in 0..127 onto -80..-20 gives -80 + 95/127·60 ≈ -35.1. When max equals min, the
        /// division yields NaN or infinity, and minScale is returned.
        /// </summary>
        private static double Scale(double value, double min, double max, double minScale, double maxScale)
        {

            var scaled = minScale + (value - min) / (max - min) * (maxScale - minScale);
            if (double.IsNaN(scaled) || double.IsInfinity(scaled))
            {
                return minScale;
            }
            if (scaled<minScale)
            {
                return minScale;
            }

            if (scaled>maxScale)
            {
                return maxScale;
            }

            return scaled;
        }

        /// <summary>
        /// Only one of Prpd and Prps is set by Parse, chosen by Header.DataType; the other stays
        /// null, and Convert uses only Prpd.
        /// </summary>
        public int[,] Prpd { get; set; }
        public float[,] Prps { get; set; }

        /// <summary>
        /// Returns the byte count for rows×columns four-byte elements; 128×128 gives 65536.
        /// Negative sizes are rejected, and checked arithmetic throws OverflowException if the long
        /// product overflows. Lengths above int.MaxValue are refused, and so are lengths larger
        /// than what remains in a seekable stream; non-seekable streams get only the int.MaxValue
        /// check.
        /// </summary>
        private static int GetDataLength(Stream stream, long rows, long columns)
        {
            if (rows < 0 || columns < 0)
            {
                throw new InvalidDataException("Invalid matrix size in header.");
            }

            var length = checked(rows * columns * 4);
            if (length > int.MaxValue || (stream.CanSeek && length > stream.Length - stream.Position))
            {
                throw new InvalidDataException("Matrix size in header exceeds the available data.");
            }

            return (int) length;
        }

        public static DatfileSouthern Parse(Stream stream)
        {

            try
            {
                var parsed=new DatfileSouthern();
                var raw = new byte[HeaderSize];
                // The header is read first, so the stream position afterwards marks the start of
                // the matrix, which GetDataLength compares against the remaining length.
                stream.Read(raw, 0, raw.Length);

                parsed.Header = Deserialize<DatfileHeaderSouthern>(raw);

                var dt = parsed.Header.DataType;

                // Data types other than PRPD and PRPS still return the parsed header, with both
                // matrices left null.
                switch (dt)
                {
                    case DataContentType.PRPD:
                    {
                        // Buffer.BlockCopy fills the two-dimensional array in row-major order, so
                        // the file must store M rows of N ints each.
                        var length = GetDataLength(stream, parsed.Header.M, parsed.Header.N);
                        parsed.Prpd = new int[parsed.Header.M, parsed.Header.N];
                        var data = new byte[length];
                        stream.Read(data, 0, data.Length);
                        Buffer.BlockCopy(data, 0, parsed.Prpd, 0, data.Length);
                        break;
                    }
                    case DataContentType.PRPS:
                    {
                        // Same layout as the PRPD case, but here the payload is P rows of M
                        // floats.
                        var length = GetDataLength(stream, parsed.Header.P, parsed.Header.M);
                        parsed.Prps = new float[parsed.Header.P, parsed.Header.M];
                        var data = new byte[length];
                        stream.Read(data, 0, data.Length);
                        Buffer.BlockCopy(data, 0, parsed.Prps, 0, data.Length);
                        break;
                    }
                }

                return parsed;

            }
            catch
            {
                // Any failure, whether header marshalling, a size check or a read, is reported to
                // the caller only as a null result.
                return null;
            }

        }

        /// <summary>
        /// Units other than the three listed fall back to UHF.
        /// </summary>
        private MeasurementType GetMeasurementType()
        {
            switch (Header.AmpUnit)
            {
                case DataContentUnits.dBm:
                    return MeasurementType.UHF;
                case DataContentUnits.mV:
                    return MeasurementType.HF;
                case DataContentUnits.Percent:
                    return MeasurementType.Percent;
                default:
                    return MeasurementType.UHF;
            }
        }

        /// <summary>
        /// Unlike GetMeasurementType, Percent has no case of its own here and falls into the Uhf
        /// default.
        /// </summary>
        private ExpertUsage GetUsage()
        {
            switch (Header.AmpUnit)
            {
                case DataContentUnits.dBm:
                    return ExpertUsage.Uhf;
                case DataContentUnits.mV:
                    return ExpertUsage.Hf;
                default:
                    return ExpertUsage.Uhf;
            }
        }

        /// <summary>
        /// Always returns a device with channel 0 added; when Prpd is null that channel has no
        /// matrix. The period 0.02 matches the Freq of 50 set on the matrix.
        /// </summary>
        public PdChannelCollection<IComplexPulse> Convert()
        {
            // These defaults only matter as placeholders; they are replaced by the Prpd dimensions
            // before use.
            var mx = 128;
            var my = 128;

            var device = new PdChannelCollection<IComplexPulse>();
            device.Matrix = new MatrixCollection(device);
            device.Period = 0.02;
            var isHf = Header.AmpUnit == DataContentUnits.mV;
            var channel = new PdChannel<IComplexPulse>(0, device) {IsHF = isHf, IsEnabled = true};
            if (Prpd != null)
            {
                var max = Header.MaxAmp;
                var min = Header.MinAmp;
                // For HF (mV) data the limits are divided by 1000, and Q02mV is multiplied back by
                // 1000 further down, so Q02mV ends up in header units while Amplitude stays in the
                // divided scale.
                if (isHf)
                {
                    max /= 1000;
                    min /= 1000;
                }
                
                var prpd = Prpd;
                mx = prpd.GetLength(0);
                my = prpd.GetLength(1);
                // double.MinValue serves as the "no cell seen" value. If no cell is positive it
                // stays there, and with MaxAmp above MinAmp, Scale clamps it to MinAmp.
                var amplitude = double.MinValue;
                var pdMatrix = new DevicePdMatrix(device.Matrix)
                {
                    ChannelPhase =
                        ChannelPhase.A,
                    RatedVoltage = 110.0,
                    Freq = 50,
                    Sens = 1.0,
                    IsEnabled = true,
                    Channel = 0,
                    MeasurementLenght = 1.0,
                    IsHf = channel.IsHF,
                    MaxAmp = max,
                    MinAmp = min,
                    
                    Mx = mx,
                    My = my,
                    Amplitude = amplitude,
                    Q02mV = amplitude,
                };

                // Only positive counts become matrix items. The highest row index y holding any
                // count is kept as the raw amplitude.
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

                // Converts that row index into the amplitude range: with my = 128, highest row 127
                // maps to MaxAmp and row 0 to MinAmp.
                amplitude = Scale(amplitude, 0, my - 1, pdMatrix.MinAmp, pdMatrix.MaxAmp);
                pdMatrix.Amplitude = amplitude;
                pdMatrix.Q02mV = amplitude;

                if (isHf)
                {
                    pdMatrix.Q02mV *= 1000;
                }


                device.Matrix.Add(pdMatrix);
                pdMatrix.Usage = GetUsage();
                pdMatrix.MeasurementType = GetMeasurementType();
            }
            // The channel is added last, so it exists in the device even when no matrix was built.
            device.Add(0,channel);
            channel.MeasurementType = GetMeasurementType();
            return device;
        }
    }
}
