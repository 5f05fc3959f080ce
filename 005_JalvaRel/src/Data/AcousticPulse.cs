namespace JalvaRel.Data
{
    /// <summary>
    /// A peak of an acoustic channel as a PD pulse: its amplitude, phase and time (ms).
    /// </summary>
    public class AcousticPulse : IComplexPulse
    {
        private readonly IAcousticPoint _point;
        private double _additionalShift;

        public AcousticPulse(IAcousticPoint point, PdChannel<IComplexPulse> channel)
        {
            _point = point;
            Owner = channel;
        }

        public ushort Polarity => (ushort)(_point.Amplitude >= 0 ? 1 : 0);

        public ushort PDChannel => (ushort)Owner.Number;

        public float PosFreq => 0;

        public float NegFreq => 0;

        public float TimeDelay => 0;

        public float Duration => 0;

        public ushort TriggerDelayHF => 0;

        public ushort TriggerDelayUHF => 0;

        public double TimeOfArrival => _point.Time * 1000.0;

        public IPdChannel<IComplexPulse> Owner { get; set; }

        public double ActualAmplitude => _point.Amplitude;

        public double Phase => ComplexPulseTools.ShiftPhase(this, _point.Phase, _additionalShift);

        public double ActualTimeOfArrival => TimeOfArrival;

        public double AdditionalShift
        {
            get => _additionalShift;
            set => _additionalShift = value;
        }

        public FilterState FilterState { get; set; } = FilterState.Native;
    }
}
