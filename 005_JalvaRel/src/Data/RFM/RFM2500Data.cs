namespace JalvaRel.Data.RFM
{
    /// <summary>
    /// This delegate reports progress through CWTProgressEventArgs.
    /// </summary>
    public delegate void CWTProgressEventHandler(object state, CWTProgressEventArgs e);


    /// <summary>
    /// These values are implicit, from Default = 0 to AirToCable = 4. Add new members at the end to
    /// keep stored numbers.
    /// </summary>
    public enum JointType
    {
        /// <summary>
        /// Используются настройки по умолчанию.
        /// </summary>
        Default,
        /// <summary>
        /// В модели используется только один тип перехода. Например
        /// нет универсальных схем. Экранирующая оплетка присутствует 
        /// по всей длине образца, корпуса соединены либо консистентны. 
        /// Тогда можно попробовать использовать этот тип.
        /// </summary>
        SingleType,
        /// <summary>
        /// Могут встречаться несколько типов сигналов, например
        /// соединители воздушных кабелей модели выполненные в разных стилях,
        /// возможно комбинация с кабельными соеденителями.
        /// </summary>
        MultipleType,
        /// <summary>
        /// Воздушный кабель. С левой стороны расположен кабель,
        /// а с правой воздуух.
        /// </summary>
        CableToAir,
        /// <summary>
        /// Воздушный кабель. С левой стороны расположен воздух,
        /// а с правой кабель.
        /// </summary>
        AirToCable,
        Middle,
        Termination,
        Useful,
    }

    /// <summary>
    /// These values are implicit (0..3). Reordering them changes the meaning of stored results.
    /// </summary>
    public enum RfmModelResultType
    {
        /// <summary>
        /// В модели тип перехода существует только с одной стороны.
        /// </summary>
        Start,
        /// <summary>
        /// В модели тип перехода сущесвует только с противоположной стороны.
        /// </summary>
        End,
        /// <summary>
        /// Переход не инверсирован и попарно не различим.
        /// </summary>
        None,
        /// <summary>
        /// Далее не обработано.
        /// </summary>
        MultipleType,
    }

    /// <summary>
    /// Указывает каким типом времени (новая методология) определялся результат.
    /// </summary>
    public enum TimeDetermineType
    {
        /// <summary>
        /// Сложного времени получить нет возможности. Использовано raw
        /// </summary>
        Raw = 2,
        /// <summary>
        /// Сложного времени получить нет возможности. Использовано raw_filtered
        /// </summary>
        RawFiltered = 3,
        /// <summary>
        /// Рассчитано по времени прихода сигнала
        /// </summary>
        Toa = 4,
        /// <summary>
        /// Рассчитано по сложному времени (версия 1.0)
        /// </summary>
        Cwt = 0,
        /// <summary>
        /// Расчитано с пременением расширения коэффициента масштабирования
        /// </summary>
        CwtExtended = 1,
    }
}
