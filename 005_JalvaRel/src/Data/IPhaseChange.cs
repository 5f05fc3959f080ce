/*
 * A pulse that accepts a new phase value through SetPhase.
 */
namespace JalvaRel.Data
{
    public interface IPhaseChange : IComplexPulse
    {
        void SetPhase(double value);
    }
}
