/*
 * A pulse with ADC points whose TOA can be set together with a time delay, plus a flag for that
 * change.
 */
namespace JalvaRel.Data
{
    public interface IComplexPulseChangeToa : IComplexPulse, IPulseSource
    {
        void SetTOA(double value, double timeDelay);

        bool IsToaChanged { get; set; }
    }
}
