using System;

namespace JalvaRel.Data.TDM
{
    /// <summary>
    /// A TDM pulse: the short pulse record and its arrival time (ms from the start of reading).
    /// The amplitude is the channel's ScaleBase plus Amp times ScaleFactor, negative for polarity
    /// 0; the phase is the arrival time within the mains period.
    /// </summary>
    public class TdmPulse : IComplexPulse
    {
        private readonly stShortPulse _pulse;
        private readonly double _phase;
        private double _additionalShift;

        public TdmPulse(stShortPulse pulse, double timeOfArrival, PdChannel<IComplexPulse> channel, double frequency)
        {
            _pulse = pulse;
            Owner = channel;
            TimeOfArrival = timeOfArrival;
            ActualTimeOfArrival = timeOfArrival;
            _phase = (timeOfArrival * frequency / 1000.0 * 360.0) % 360.0;
            var magnitude = channel.ScaleBase + Math.Abs((double)pulse.Amp) * channel.ScaleFactor;
            ActualAmplitude = pulse.Polarity == 0 ? -magnitude : magnitude;
        }

        public ushort Polarity => _pulse.Polarity;

        public ushort PDChannel => _pulse.PDChannel;

        public float PosFreq => _pulse.Polarity != 0 ? _pulse.Freq : 0;

        public float NegFreq => _pulse.Polarity == 0 ? _pulse.Freq : 0;

        public float TimeDelay => _pulse.TimeDelay;

        public float Duration => _pulse.Duration;

        public ushort TriggerDelayHF => _pulse.THF;

        public ushort TriggerDelayUHF => _pulse.TUHF;

        public double TimeOfArrival { get; }

        public IPdChannel<IComplexPulse> Owner { get; set; }

        public double ActualAmplitude { get; }

        public double Phase => ComplexPulseTools.ShiftPhase(this, _phase, _additionalShift);

        public double ActualTimeOfArrival { get; }

        public double AdditionalShift
        {
            get => _additionalShift;
            set => _additionalShift = value;
        }

        public FilterState FilterState { get; set; } = FilterState.Native;
    }
}
