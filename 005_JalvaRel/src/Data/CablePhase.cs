namespace JalvaRel.Data
{
    /// <summary>
    /// Фаза кабеля
    /// </summary>
    public enum CablePhase
    {
        /// <summary>
        /// None uses 255 so it fits in a byte, apart from the 0 to 2 phase codes.
        /// </summary>
        A = 0,
        B = 1,
        C = 2,
        None = 255,
    }
}
