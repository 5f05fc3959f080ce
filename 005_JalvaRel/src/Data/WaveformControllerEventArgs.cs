/*
 * Event payload carrying samples, identifiers, a channel and a count. Dt defaults to 1000 / 60,
 * about 16.67, unless the sender sets it.
 */
using System;

namespace JalvaRel.Data
{
    public class WaveformControllerEventArgs : EventArgs
    {
        private const float DT = (((1000f / 60f)));

        public double[] Source { get; set; }

        public int Id { get; set; }

        public int DetectorId { get; set; }

        public int GroupId { get; set; }

        public double Count { get; set; }

        public byte Channel { get; set; }

        public double Dt { get; set; } = DT;
    }
}
