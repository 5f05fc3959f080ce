namespace JalvaRel.Data.audioPD
{
    /// <summary>
    /// Метод расчета
    /// </summary>
    public enum AudioPDAnalysisMethod
    {
        /// <summary>
        /// Эталонный по форме
        /// </summary>
        CorrelationCoeff = 0,

        /// <summary>
        /// Повышение амплитуды
        /// </summary>
        PeakPrecent = 1,

        /// <summary>
        /// Сдвиг во времени
        /// </summary>
        TimeSubtraction = 2,

        /// <summary>
        /// Комплексный с динамической фильтрацией
        /// </summary>
        ComplexFiltering = 3,

        /// <summary>
        /// Увеличение корреляции
        /// </summary>
        AmplitudeCorrelation = 4,
    }
}
