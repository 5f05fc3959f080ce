/*
 * A pulse waveform with sample step Dt, settable min and max, and an untyped source.
 */
namespace JalvaRel.Data
{
    public interface IGroupPulse
    {
        double[] Waveform { get; }

        double Min { get; set; }

        double Max { get; set; }

        object Source { get; }

        double Dt { get; }
    }
}
