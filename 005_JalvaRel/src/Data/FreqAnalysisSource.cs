/*
 * Selects whether frequency analysis works from power values or from amplitude values.
 */
namespace JalvaRel.Data
{
    public enum FreqAnalysisSource
    {
        Power = 0,
        Amplitude = 1,
    }
}
