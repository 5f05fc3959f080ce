/*
 * A pulse that also reports a one-byte amplitude window value.
 */
namespace JalvaRel.Data
{
    public interface IPulseWindow : IComplexPulse
    {
        byte AmpWindow { get; }
    }
}
