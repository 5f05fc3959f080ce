using System;
using System.IO;
using System.Runtime.InteropServices;
using JalvaRel.Data;
using TORROZO.Conversion.Shandong;

namespace TORROZO.Conversion
{
    /// <summary>
    /// Reads a DAT file as the converters write it: header, patternCount records (each record's
    /// dataLength covers its 512-byte header and its data), end record; the total length sits in
    /// the first 4 bytes and the CRC32 of the rest in the last 4.
    /// </summary>
    public static class DatFileParser
    {
        public static Shandong.DatFile Parse(Stream stream, bool throwException)
        {
            try
            {
                byte[] raw;
                using (var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    raw = ms.ToArray();
                }

                var headerSize = Marshal.SizeOf<DatfileHeader>();
                var endSize = Marshal.SizeOf<DatFileEnd>();
                if (raw.Length < headerSize + endSize)
                    throw new DatFileParserException("File is shorter than header and end record.");
                if (BitConverter.ToUInt32(raw, raw.Length - 4) != CRC32.Calculate(raw, raw.Length - 4))
                    throw new DatFileParserException("CRC mismatch.");

                var file = new Shandong.DatFile { Header = Slice(raw, 0, headerSize).Deserialize<DatfileHeader>() };
                var offset = headerSize;
                for (var i = 0; i < file.Header.patternCount; i++)
                {
                    var type = (PatternType)raw[offset];
                    var length = BitConverter.ToInt32(raw, offset + 1);
                    if (length < 512 || offset + length > raw.Length - endSize)
                        throw new DatFileParserException($"Pattern {i} has an invalid length {length}.");
                    var record = Slice(raw, offset, 512);
                    file.Blocks.Add(new DatFileBlock
                    {
                        Type = type,
                        Header = ReadHeader(type, record),
                        Data = Slice(raw, offset + 512, length - 512)
                    });
                    offset += length;
                }

                return file;
            }
            catch when (!throwException)
            {
                return null;
            }
        }

        private static object ReadHeader(PatternType type, byte[] record)
        {
            switch (type)
            {
                case PatternType.HF_PRPD:
                case PatternType.HF_PRPS:
                case PatternType.UHF_PRPD:
                case PatternType.UHF_PRPS:
                case PatternType.AC_PRPD:
                case PatternType.AC_PRPS:
                case PatternType.TEV_PRPD:
                case PatternType.TEV_PRPS:
                    return record.Deserialize<PRPD_PRPS>();
                case PatternType.HF_Waveform:
                    return record.Deserialize<HFWaveform>();
                case PatternType.UHF_Peak:
                    return record.Deserialize<UHFPeakPattern>();
                case PatternType.AC_Feature:
                    return record.Deserialize<ACFeaturePattern>();
                case PatternType.AC_Phase:
                    return record.Deserialize<ACPhasePattern>();
                case PatternType.AC_Pulse:
                    return record.Deserialize<ACFlyPattern>();
                case PatternType.AC_Waveform:
                    return record.Deserialize<ACWaveform>();
                case PatternType.TEV_Amp:
                    return record.Deserialize<TEVAmplitude>();
                case (PatternType)0x90:
                    return record.Deserialize<USER_DATA>();
                default:
                    return record;
            }
        }

        private static byte[] Slice(byte[] data, int offset, int length)
        {
            var result = new byte[length];
            Buffer.BlockCopy(data, offset, result, 0, length);
            return result;
        }
    }
}
