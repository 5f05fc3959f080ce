/*
 * Supplies a waveform controller for a given channel number.
 */
using JalvaRel.Data;

namespace JalvaRel.IO.F73
{
    public interface IMonitoringDataReaderWaveformController
    {
        IWaveformController GetWaveformController(int channel);
    }
}
