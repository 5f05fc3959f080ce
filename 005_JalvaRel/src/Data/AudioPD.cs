namespace JalvaRel.Data
{
    /// <summary>
    /// AudioPD is an ordinary class, not a marshalled struct, so field order here has no effect on
    /// any binary layout.
    /// </summary>
    public partial class AudioPD
    {
        /// <summary>
        /// Аудиосигнал
        /// </summary>
        public double[] Waveform { get; set; }

        /// <summary>
        /// Степень корреляции
        /// </summary>
        public double IntervalCoeff { get; set; }

        /// <summary>
        /// Коэффициент относительного превышения
        /// </summary>
        public double PeakCoeff { get; set; }

        /// <summary>
        /// Приращение времени
        /// </summary>
        public double TimeSubtraction { get; set; }

        /// <summary>
        /// Признак наличия ЧР
        /// </summary>
        public AudioPDState PdExistance { get; set; }

        /// <summary>
        /// Параметры нормированной функции взаимной корреляции
        /// </summary>
        public AmplitudeCorrelationResult AmplitudeCorrelationResult { get; set; }

        /// <summary>
        /// Объединенный признак наличия ЧР
        /// </summary>
        public AudioPDState ExistanceByCorrAndTime { get; set; }
    }
}
