/*
 * Non-generic comparer that orders Genome objects by ascending Fitness, for APIs taking an
 * IComparer such as Array.Sort.
 */
using System;
using System.Collections;

namespace netExtensionLib.Ga
{
    /// <summary>
    /// Сравнение двух хромосом
    /// </summary>
    public sealed class GenomeComparer : IComparer
    {
        public GenomeComparer()
        {

        }

        public int Compare(object x, object y)
        {
            // Null, or any argument that is not a Genome, throws ArgumentException.
            if (!(x is Genome) || !(y is Genome))
                throw new ArgumentException("Not of type"
                    + " Genome");
            else if (((Genome)x).Fitness > ((Genome)y).Fitness)
                return 1;
            else if (((Genome)x).Fitness == ((Genome)y).Fitness)
                return 0;
            else
                return -1;
        }
    }

}
