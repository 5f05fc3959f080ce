namespace JalvaRel.IO.F73
{
    public interface IMonitoringDataReaderGroup : IMonitoringDataReader
    {
        /// <summary>
        /// Обновляет текущие настройки считывателя для указанной группы
        /// </summary>
        /// <param name="groupId">Id группы</param>
        void SetGroupId(int groupId);

        /// <summary>
        /// Возвращает информацию построенную из текущих глобальных настроек
        /// </summary>
        DataReaderGroupCollection GetGroupSettings();

        /// <summary>
        /// Held apart from the value GetGroupSettings builds from global settings, so the two need
        /// not match.
        /// </summary>
        DataReaderGroupCollection CurrentGroupSettings { get; set; }
    }
}
