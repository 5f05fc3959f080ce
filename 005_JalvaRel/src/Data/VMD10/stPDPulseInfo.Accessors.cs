namespace JalvaRel.Data.VMD10
{
    /// <summary>
    /// Read access to the pulse record's fields, as VmdPulseWrapper reads them.
    /// </summary>
    public partial struct stPDPulseInfo
    {
        public short PosAmpl => _posAmpl;

        public short NegAmpl => _negAmpl;

        public ushort Polarity => _polarity;

        public ushort PDChannel => _pDChannel;

        public float PosFreq => _posFreq;

        public float NegFreq => _negFreq;

        public float TimeDelay => _timeDelay;

        public float Duration => _duration;

        public ushort TriggerDelayHF => _triggerDelayHF;

        public ushort TriggerDelayUHF => _triggerDelayUHF;

        public double TimeOfArrival => _timeOfArrival;
    }
}
