namespace TORROZO.Conversion.Zaltadex
{
    /// <summary>
    /// Interval unit byte of the fly-time record.
    /// </summary>
    public enum TimeUnit : byte
    {
        uS = 3
    }
}
