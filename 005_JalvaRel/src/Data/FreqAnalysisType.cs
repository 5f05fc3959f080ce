/*
 * Frequency analysis modes: by frequency, by duration, or both together.
 */
namespace JalvaRel.Data
{
    public enum FreqAnalysisType
    {
        Frequancy = 0,
        Duration = 1,
        FrequancyDuration = 2,
    }
}
