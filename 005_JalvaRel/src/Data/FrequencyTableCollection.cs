/*
 * Keyed lookup of frequency tables by integer.
 */
using System.Collections.Generic;

namespace JalvaRel.Data
{
    public class FrequencyTableCollection
    {
        public Dictionary<int, FrequencyTable> Items { get; } = new Dictionary<int, FrequencyTable>();
    }
}
