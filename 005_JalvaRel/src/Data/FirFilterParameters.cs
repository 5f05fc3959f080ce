/*
 * Holds an optional filter type, null until set, and two float filter parameters.
 */
namespace JalvaRel.Data
{
    public class FirFilterParameters
    {
        public byte? FilterType { get; set; } = null;

        public float FilterF1 { get; set; }

        public float FilterF2 { get; set; }
    }
}
