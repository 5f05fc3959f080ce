namespace JalvaRel.Data
{
    /// <summary>
    /// Состояние фильтрации импульса
    /// </summary>
    public enum FilterState : byte
    {
        /// <summary>
        /// Undefined is 0, so this is the default for a new pulse.
        /// </summary>
        Undefined = 0,
        Pass = 1,
        Block = 2,
        Void = 3,
        Native = 4,
    }
}
