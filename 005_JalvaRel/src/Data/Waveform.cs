/*
 * Defers waveform decoding: the raw bytes, two counts and a callback are stored, and Init later
 * runs the callback to fill the parent channel collection and mark it loaded. Init runs under a
 * lock and in every case clears Parent, Source and the callback afterwards, so any later call
 * returns at once and the object drops its references to the buffer. If the callback throws, the
 * exception is swallowed and WaveformsLoaded is not set.
 */
namespace JalvaRel.Data
{
    public class Waveform
    {
        public Waveform(PdChannelCollection<IComplexPulse> parent)
        {
            Parent = parent;
        }
        public PdChannelCollection<IComplexPulse> Parent { get; private set; }
        public byte[] Source { get; internal set; }
        public InitWaveformCallback InitWaveform { get; internal set; }
        public int PulseFormCount { get; internal set; }
        public int PdWaveLen { get; internal set; }

        private readonly object _lock = new object();

        public delegate void InitWaveformCallback(PdChannelCollection<IComplexPulse> result, byte[] pulseSourse, int pulseFormCount, int pdWaveLen);

        public void Init()
        {
            lock (_lock)
            {
                try
                {
                    if (Source == null || Source.Length == 0 || InitWaveform == null || Parent == null)
                        return;
                    InitWaveform(Parent, Source, PulseFormCount, PdWaveLen);
                    Parent.WaveformsLoaded = true;
                }
                catch
                {
                }
                finally
                {
                    Parent = null;
                    Source = null;
                    InitWaveform = null;
                }
            }
        }
    }
}
