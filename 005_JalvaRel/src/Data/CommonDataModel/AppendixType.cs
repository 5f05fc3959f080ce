/*
 * Byte-sized tags for appendix kinds, plus the interface an appendix implements to report its tag
 * and produce its bytes.
 */
namespace JalvaRel.Data.CommonDataModel
{
    public enum AppendixType : byte
    {
        None,
        Prps,
        Waveform,
        PrpsAndWaveform,
        FlyMap,
        TransportMatrixList,
        SyncWaveform,
        /// <summary>
        /// Values 0 to 6 are implicit; this one is pinned to 255.
        /// </summary>
        MultiAppendix = 0xFF
    }

    public interface IDatasetAppendix
    {
        byte[] ToArray();
        AppendixType Type { get; }
    }
}
