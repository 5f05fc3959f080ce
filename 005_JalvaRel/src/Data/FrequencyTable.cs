/*
 * Pairs a ushort table with its value range, channel and a timestamp taken at creation. Mx and My
 * read the table's dimensions, so Table must be set first.
 */
using System;

namespace JalvaRel.Data
{
    public class FrequencyTable
    {
        public IPdMatrix Prpd { get; set; }

        public ushort[,] Table { get; set; }

        public double Min { get; set; }

        public double Max { get; set; }

        public int Mx => Table.GetLength(0);

        public int My => Table.GetLength(1);

        public DateTime Time { get; set; } = DateTime.Now;

        public int Channel { get; set; }
    }
}
