/*
 * A one-byte unit code for waveform samples, stored in WaveformFileHeader.
 */
namespace JalvaRel.Data
{
    public enum WaveformUniys : byte
    {
        mV = 0,
        dBmkV = 1,
        V = 2,
        pC = 3,
    }
}
