/*
 * Holds TDR settings: the read switch and its supported flag, a forced size, two amplitude and
 * phase areas, Dt (default 10) and per-channel cable values.
 */
using System;
using System.Collections.Generic;

namespace JalvaRel.IO.F73
{
    public class TdrControl
    {
        public bool ReadTdr
        {
            get { return readTdr; }
            // Only the ReadTdr and ForceSize setters set HasChanges; editing Areas, Dt or
            // CableInfo does not.
            set { readTdr = value; HasChanges = true; }
        }
        private bool readTdr;
        public bool ReadTdrSupported { get; set; }
        public bool HasChanges { get; set; }
        /// <summary>
        /// Starts with two default areas whose values are all zero.
        /// </summary>
        public TdrArea[] Areas { get; set; } = new TdrArea[2];
        public int Dt { get; set; } = 10;
        public List<TdrCableInfo> CableInfo { get; } = new List<TdrCableInfo>();

        public ushort ForceSize
        {
            get { return forceSize; }
            set { forceSize = value; HasChanges = true; }
        }

        private ushort forceSize;
    }

    public class TdrCableInfo
    {
        public uint Channel { get; set; }
        public double Vop { get; set; }
        public double Length { get; set; }
    }

    public struct TdrArea
    {
        public double MinAmp { get; set; }
        public double MaxAmp { get; set; }
        /// <summary>
        /// Takes the smaller absolute amplitude times 1000, truncated. MinAmp −0.5 and MaxAmp 0.2
        /// give UMinMV 200 and UMaxMV 500.
        /// </summary>
        public ushort UMinMV { get { return (ushort)(Math.Min(Math.Abs(MinAmp), Math.Abs(MaxAmp)) * 1000); } }
        public ushort UMaxMV { get { return (ushort)(Math.Max(Math.Abs(MinAmp), Math.Abs(MaxAmp)) * 1000); } }
        public double MinPhase { get; set; }
        public double MaxPhase { get; set; }
    }
}
