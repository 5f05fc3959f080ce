namespace JalvaRel.Data
{
    /// <summary>
    /// Parameters of the normalized cross-correlation of an audio PD signal (AudioPD); no caller reads them yet.
    /// </summary>
    public class AmplitudeCorrelationResult
    {
    }
}
