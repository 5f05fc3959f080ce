namespace PDUnit
{
    /// <summary>
    /// The keys of Resx/AppResources.resx that the code names as members,
    /// each giving its text through Translate.
    /// </summary>
    public static class AppResources
    {
        public static string Channel => Translate.Get(nameof(Channel));
        public static string dBmkV => Translate.Get(nameof(dBmkV));
        public static string Mv => Translate.Get(nameof(Mv));
        public static string TimeMS => Translate.Get(nameof(TimeMS));
    }
}
