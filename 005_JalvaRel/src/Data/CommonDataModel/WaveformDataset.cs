/*
 * Two byte-backed enums with explicit values 0 to 3, one for a waveform's source and one for its
 * role.
 */
namespace JalvaRel.Data.CommonDataModel
{
    public enum WaveformSource : byte
    {
        TDR = 0x0,
        Acoustic = 0x1,
        AcousticHighFreq = 0x2,
        SyncMultisensor = 0x3
    }

    public enum WaveformRole : byte
    {
        Master = 0x0,
        Slave = 0x1,
        MasterSeparateDataset = 0x2,
        SlaveSeparateDataset = 0x3
    }
}
