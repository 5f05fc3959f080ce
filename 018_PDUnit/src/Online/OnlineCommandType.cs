namespace PDUnit.Online
{
    /// <summary>
    /// Определяет тип команды для отложенного выполнения при работе в режиме on-line
    /// </summary>
    public enum OnlineCommandType
    {
        /// <summary>
        /// Выбор текущего измерительного канала при работе в режиме on-line.
        /// </summary>
        SelectChannel,
        /// <summary>
        /// Генерация события, сбрасывающего все данные в режиме on-line и перезапускающего считывание данных из прибора.
        /// </summary>
        Reset,
    }
}
