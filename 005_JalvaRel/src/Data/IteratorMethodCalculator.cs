/*
 * Picks what an iterator method counts against: amplitude or phase against count, or phase against
 * energy.
 */
namespace JalvaRel.Data
{
    public enum IteratorMethodCalculator
    {
        AmpToCount = 0,
        PhaseToCount = 1,
        PhaseToEnergy = 2,
    }
}
