/*
 * Delegate for events carrying WaveformControllerEventArgs, the same type that PollAsync returns.
 */
namespace JalvaRel.Data
{
    public delegate void SPDSWaveformEventHandler(object sender, WaveformControllerEventArgs e);
}
