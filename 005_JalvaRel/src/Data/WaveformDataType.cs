/*
 * The sample format of a waveform file, either float or short values.
 */
namespace JalvaRel.Data
{
    public enum WaveformDataType : byte
    {
        Float = 0,
        Short = 1,
    }
}
