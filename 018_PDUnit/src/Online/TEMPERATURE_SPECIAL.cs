namespace PDUnit.Online
{
    /// <summary>
    /// Codes the device puts in a reading's Temperature field instead of a temperature, naming
    /// the AC band the reading was measured in (below any real temperature).
    /// </summary>
    public static class TEMPERATURE_SPECIAL
    {
        public const int AC50 = -500;
        public const int AC30 = -501;
        public const int AC30_50 = -502;
        public const int FREQUENCY = -503;
    }
}
