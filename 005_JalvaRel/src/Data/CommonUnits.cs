namespace JalvaRel.Data
{
    /// <summary>
    /// Единицы измерения
    /// </summary>
    public enum CommonUnits
    {
        /// <summary>
        /// None is the default 0.
        /// </summary>
        None = 0,
        Volts = 1,
        Kilovolts = 2,
        Ampers = 3,
    }
}
