namespace PDUnit
{
    /// <summary>
    /// One block of audio handed to IAudioService.Append: raw 16-bit mono PCM bytes at the
    /// service's FREQ.
    /// </summary>
    public class AudioChunk
    {
        public AudioChunk(byte[] raw)
        {
            Raw = raw;
        }

        public byte[] Raw { get; }
    }
}
