/*
 * Describes one tap-monitor measurement record with sequential 4-byte packing. It holds a
 * timestamp, positions, per-channel RMS and KOF values, temperatures, status words and the scaling
 * needed to rebuild recorded curves. GetPoints takes seven raw channel buffers and turns each
 * non-empty one into (x, y) points using CountPoint, dX and that channel's dY entry.
 */
namespace JalvaRel.Data.Tap
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct stTAPMonParameters
    {
        public byte Day;
        public byte Month;
        public byte Year;
        public byte Hour;
        public byte Min;
        public byte Sec;
        public byte TypeZ; // тип замера
        private byte position;
        private byte lastPosition;
        public ushort TimeWork;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
        public float[] KOF;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=8)]
        public float[] RMS;
        public stTAPMonNarabot Narabot;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=2)]
        public byte[] TEMP;
        public byte FullStatus;
        public ushort AlarmStatus;
        public ushort WarningStatus;
        public byte Version;
        public byte ExistMeas; //0-Нет записи в измерении, 1-Есть запись точек

        public float dX;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=7)]
        public float[] dY;

        public uint CountPoint;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=32)]
        public byte[] Reserved;
        public byte Position
        {
            get
            {
                return this.position;
            }
            set
            {
                this.position = value;
            }
        }

        public byte LastPosition
        {
            get
            {
                return this.lastPosition;
            }
            set
            {
                this.lastPosition = value;
            }
        }

        /// <summary>
        /// Temperatures are stored as unsigned bytes and read with 70 subtracted, so a stored 95
        /// reads as 25 and a stored 0 reads as -70.
        /// </summary>
        public int T0
        {
            get
            {
                return this.TEMP[0] - 70;
            }
        }

        public int T1
        {
            get
            {
                return this.TEMP[1] - 70;
            }
        }

        public Dictionary<int, List<KeyValuePair<double, double>>> GetPoints(
            List<byte[]> data)
        {
            Dictionary<int, List<KeyValuePair<double, double>>> r =
                new Dictionary<int, List<KeyValuePair<double, double>>>();

            // Exactly seven buffers are required, one per dY entry. An empty buffer is skipped, so
            // its channel has no key in the result.
            if (data.Count != 7)
                throw new ArgumentException("Incorrect number of channels");

            for (int i = 0; i < 7; i++)
            {
                if (data[i].Length == 0)
                    continue;
                
                var curves = new List<KeyValuePair<double, double>>();
                var dy = this.dY[i];
                double xStep = 0;
                // Each point takes two bytes, decoded by BitConverter in machine byte order and
                // scaled by the channel's dY, while x steps by dX starting from 0. For example,
                // bytes 0x10, 0x00 on a little-endian machine with dY 0.5 give 8. A buffer shorter
                // than 2·CountPoint bytes throws.
                for (int j = 0; j < this.CountPoint * 2; j+=2)
                {
                    curves.Add(new KeyValuePair<double, double>(xStep,
                        BitConverter.ToInt16(new byte[] { data[i][j], data[i][j + 1] }, 0)*dy));
                    xStep += dX;
                }
                r.Add(i, curves);
            }
            return r;
        }
    }
}
