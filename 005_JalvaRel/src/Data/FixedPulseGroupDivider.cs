namespace JalvaRel.Data
{
    /// <summary>
    /// Pulse group of a waveform channel (IWaveformController.PulseGroups); no caller reads members yet.
    /// </summary>
    public class FixedPulseGroupDivider
    {
    }
}
