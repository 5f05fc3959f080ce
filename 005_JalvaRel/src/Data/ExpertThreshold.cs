/*
 * Plain holder of three threshold values: amplitude, count and an extra amplitude.
 */
namespace JalvaRel.Data
{
    public class ExpertThreshold
    {
        public double Amp { get; set; }
        public double Count { get; set; }
        public double AmpExtra { get; set; }
    }
}
