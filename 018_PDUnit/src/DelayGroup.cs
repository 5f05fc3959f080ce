/*
 * Carries one set of per-sensor delays; Solve reads only Delays.
 */
namespace PDUnit
{
    public class DelayGroup
    {
        public uint Id { get; set; }
        public uint AccumulationCount { get; set; }
        public float[] Delays { get; set; }
    }
}
