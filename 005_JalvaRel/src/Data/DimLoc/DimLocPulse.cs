namespace JalvaRel.Data.DimLoc
{
    /// <summary>
    /// A pulse of a DIMLOC measurement: amplitude Ampl, arrival in period mSin at PartOfmSin/65536
    /// of the period. Times are in ms.
    /// </summary>
    public class DimLocPulse : IComplexPulse
    {
        private readonly stUHFPulseData _pulse;
        private readonly double _phase;
        private double _additionalShift;

        public DimLocPulse(stUHFPulseData pulse, PdChannel<IComplexPulse> channel, double frequency)
        {
            _pulse = pulse;
            Owner = channel;
            var periods = pulse.mSin + pulse.PartOfmSin / 65536.0;
            _phase = pulse.PartOfmSin / 65536.0 * 360.0;
            TimeOfArrival = periods * 1000.0 / frequency;
            ActualTimeOfArrival = TimeOfArrival + pulse.TimeDelay;
        }

        public ushort Polarity => (ushort)(_pulse.Ampl >= 0 ? 1 : 0);

        public ushort PDChannel => 0;

        public float PosFreq => 0;

        public float NegFreq => 0;

        public float TimeDelay => _pulse.TimeDelay;

        public float Duration => _pulse.Duration;

        public ushort TriggerDelayHF => 0;

        public ushort TriggerDelayUHF => 0;

        public double TimeOfArrival { get; }

        public IPdChannel<IComplexPulse> Owner { get; set; }

        public double ActualAmplitude => _pulse.Ampl;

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
