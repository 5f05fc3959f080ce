/*
 * Builds unordered pairs of distinct elements from a sequence as two-element arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.Data
{
    public static class LocationExtensions
    {
        /// <summary>
        /// Returns each unordered pair once, in first-seen order: for a, b, c it gives [a,b],
        /// [a,c], [b,c]. A pair whose values Equals an earlier pair in either order is skipped, so
        /// repeated values collapse: for a, a, b only [a,a] and [a,b] remain.
        /// </summary>
        public static List<T[]> AllCombinations<T>(this IEnumerable<T> data)
        {
            var source = data.ToArray();
            var result = new List<T[]>();

            for (int i = 0; i < source.Length; i++)
            {
                for (int j = 0; j < source.Length; j++)
                {
                    if (i == j)
                    {
                        continue;
                    }
                    if (result.Any(c => c[0].Equals(source[i]) && c[1].Equals(source[j])
                    || c[1].Equals(source[i]) && c[0].Equals(source[j])))
                    {
                        continue;
                    }
                    result.Add(new T[2] { source[i], source[j] });
                }
            }

            return result;
        }
    }
}
