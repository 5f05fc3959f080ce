namespace JalvaRel.Data.AR700
{
    /// <summary>
    /// Тип измерения
    /// </summary>
    public enum AR700MeasureType
    {
        /// <summary>
        /// Аккустика
        /// </summary>
        Acoustic = 0,

        /// <summary>
        /// Частичные разряды
        /// </summary>
        PD = 1,

        /// <summary>
        /// Аккустика плюс частичные разряды
        /// </summary>
        AcousticAndPD = 2,
    }
}
