namespace TORROZO.Conversion.Zaltadex
{
    /// <summary>
    /// Discharge type code of a diagnosis result ("pdtype"), 0 to 7 as the server sends them.
    /// </summary>
    public enum PdType
    {
        Normal = 0,
        Corona = 1,
        Floating = 2,
        Surface = 3,
        Internal = 4,
        Particle = 5,
        External = 6,
        Repetitive = 7
    }
}
