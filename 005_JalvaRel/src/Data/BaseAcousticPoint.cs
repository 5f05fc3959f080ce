namespace JalvaRel.Data
{
    /// <summary>
    /// One sample of an acoustic channel: amplitude, time (s) of sample index at samplingRate, and
    /// its phase in the mains period of frequency.
    /// </summary>
    public class BaseAcousticPoint : IAcousticPoint
    {
        public BaseAcousticPoint(float amplitude, int index, float frequency, AcousticChannel owner, int samplingRate)
        {
            Amplitude = amplitude;
            Owner = owner;
            Time = (float)index / samplingRate;
            Phase = Time * frequency * 360f % 360f;
        }

        public float Amplitude { get; set; }

        public float Time { get; set; }

        public float Phase { get; set; }

        public AcousticChannel Owner { get; }
    }
}
