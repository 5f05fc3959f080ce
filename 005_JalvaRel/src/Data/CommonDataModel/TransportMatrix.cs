using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CommonDataModel
{
    /// <summary>
    /// Fixed head of a transport matrix, 44 bytes, little endian, no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TransportMatrixHeader
    {
        public byte DataType;
        public byte Channel;
        public AppendixType AppendixType;
        public byte Reserved;
        public float Freq;
        public float Min;
        public float Max;
        public float Q02;
        public float PDI;
        public float Duration;
        public ushort Mx;
        public ushort My;
        public uint Count;
        public int AppendixLength;
    }

    /// <summary>
    /// A PRPD matrix as a device sends it: the header, Mx × My uint32 cells (phase-major), then
    /// AppendixLength bytes of appendix. A group of channels is one transport matrix whose appendix
    /// is of type TransportMatrixList: int32 count, then per item int32 length and the item bytes.
    /// </summary>
    public class TransportMatrix
    {
        public TransportMatrixHeader Header { get; set; }

        public uint[,] Data { get; set; }

        public byte[] Appendix { get; set; }

        public static TransportMatrix Parse(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                var header = reader.ReadStruct<TransportMatrixHeader>();
                var result = new TransportMatrix
                {
                    Header = header,
                    Data = new uint[header.Mx, header.My]
                };
                for (var x = 0; x < header.Mx; x++)
                    for (var y = 0; y < header.My; y++)
                        result.Data[x, y] = reader.ReadUInt32();
                if (header.AppendixLength > 0)
                    result.Appendix = reader.ReadBytes(header.AppendixLength);
                return result;
            }
        }

        /// <summary>
        /// The items of a group, or the matrix itself when it is not a group.
        /// </summary>
        public static List<TransportMatrix> ParseMultichannel(TransportMatrix source)
        {
            var result = new List<TransportMatrix>();
            if (source.Header.AppendixType != AppendixType.TransportMatrixList || source.Appendix == null)
            {
                result.Add(source);
                return result;
            }
            using (var reader = new BinaryReader(new MemoryStream(source.Appendix)))
            {
                var count = reader.ReadInt32();
                for (var i = 0; i < count; i++)
                    result.Add(Parse(reader.ReadBytes(reader.ReadInt32())));
            }
            return result;
        }
    }
}
