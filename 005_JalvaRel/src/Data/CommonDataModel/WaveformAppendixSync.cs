namespace JalvaRel.Data.CommonDataModel
{
    /// <summary>
    /// Waveforms recorded in step with the PRPS (AppendixType.SyncWaveform); same layout as
    /// WaveformAppendix.
    /// </summary>
    public class WaveformAppendixSync : WaveformAppendix, IDatasetAppendix
    {
        public new AppendixType Type => AppendixType.SyncWaveform;

        public static new WaveformAppendixSync Parse(byte[] data)
        {
            return new WaveformAppendixSync { Waveform = WaveformAppendix.Parse(data).Waveform };
        }
    }
}
