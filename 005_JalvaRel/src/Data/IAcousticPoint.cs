/*
 * One acoustic sample with amplitude, time and phase, linked read-only to its owning channel.
 */
namespace JalvaRel.Data
{
    public interface IAcousticPoint
    {
        float Amplitude { get; set; }

        float Time { get; set; }

        float Phase { get; set; }

        AcousticChannel Owner { get; }
    }
}
