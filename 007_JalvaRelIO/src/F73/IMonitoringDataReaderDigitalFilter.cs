namespace JalvaRel.IO.F73
{
    /// <summary>
    /// Extends IMonitoringDataReader, so a filter-capable reader also exposes the whole reader
    /// contract, Start and Stop included.
    /// </summary>
    public interface IMonitoringDataReaderDigitalFilter : IMonitoringDataReader
    {
        /// <summary>
        /// Загрузить параметры фильтра.
        /// </summary>
        /// <param name="channel">Канал</param>
        /// <returns>Сформированные значения</returns>
        DigitalFilterSettings LoadFilter(int channel);

        /// <summary>
        /// Применить параметры фильтра и заново сконфигурировать устройство
        /// </summary>
        /// <param name="settings">Значения для фильтра</param>
        /// <returns>True - успешно</returns>
        bool ApplyFilter(DigitalFilterSettings settings);
    }
}
