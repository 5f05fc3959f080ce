namespace PDUnit.Online
{
    /// <summary>
    /// Обработчик событий на считывателе данных.
    /// </summary>
    /// <param name="state"> Состояние считывателя на момент гнерации события. </param>
    /// <param name="e"> Данные о событии. </param>
    public delegate void OnlineEventEventHandler(object state, OnlineEventEventArgs e);

    /// <summary>
    /// Определяет тип события USIStateReader.
    /// </summary>
    public enum OnlineEventType
    {
        /// <summary>
        /// Ошибка сервиса во время OnlineData
        /// </summary>
        Error,
        /// <summary>
        /// сообщение о начале соединения с устройством
        /// </summary>
        Started,
        /// <summary>
        /// Результаты диагностики сервиса PD Expert.
        /// </summary>
        PdExpertResult,
        /// <summary>
        /// Получен новый сигнал в непрерывном режиме.
        /// </summary>
        NewData,
        /// <summary>
        /// Сигнал в одиночном режиме получен полностью.
        /// </summary>
        SingleModeData,
    }
}
