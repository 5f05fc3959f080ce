namespace JalvaRel.Data
{
    /// <summary>
    /// Конструкция кабеля
    /// </summary>
    public enum ECableConstruction : byte
    {
        /// <summary>
        /// Stored as a single byte.
        /// </summary>
        Triangle = 0,
        Plane = 1,
    }
}
