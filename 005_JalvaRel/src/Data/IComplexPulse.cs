/*
 * One partial-discharge pulse as seen by a channel: polarity, frequencies, delays, arrival times,
 * amplitude and phase, together with its owning channel and filter verdict.
 */
namespace JalvaRel.Data
{
    /// <summary>
    /// Импульс ЧР
    /// </summary>
    public interface IComplexPulse
    {
        ushort Polarity { get; }

        ushort PDChannel { get; }

        float PosFreq { get; }

        float NegFreq { get; }

        float TimeDelay { get; }

        float Duration { get; }

        ushort TriggerDelayHF { get; }

        ushort TriggerDelayUHF { get; }

        double TimeOfArrival { get; }

        /// <summary>
        /// Owner, AdditionalShift and FilterState are the only members with setters; every other
        /// member is read-only.
        /// </summary>
        IPdChannel<IComplexPulse> Owner { get; set; }

        double ActualAmplitude { get; }

        double Phase { get; }

        double ActualTimeOfArrival { get; }

        double AdditionalShift { get; set; }

        FilterState FilterState { get; set; }
    }
}
