/*
 * Holds one sensor group's acoustic delays with its identifier and accumulation count.
 */
namespace JalvaRel.Data
{
    public class AEDelayGroup
    {
        public uint Id { get; set; }

        public uint AccumulationCount { get; set; }

        public float[] Delays { get; set; }
    }
}
