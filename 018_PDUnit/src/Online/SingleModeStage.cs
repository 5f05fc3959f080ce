namespace PDUnit.Online
{
    /// <summary>
    /// Идентификация положения в цикле получения сигнала в режиме Single.
    /// </summary>
    public enum SingleModeStage
    {
        /// <summary>
        /// ожидание фронта прямоугольной оболочки.
        /// </summary>
        Waiting,
        /// <summary>
        /// регистрация идёт с опережением оболочки.
        /// </summary>
        Recording,
        /// <summary>
        /// регистрация заполнения текущей оболочки. 
        /// случилось завершить регистрацию 
        /// он остаётся до прихода следующего фронта оболочки и в этот момент 
        /// производится вывод результата с ожиданием следующего фронта.
        /// </summary>
        Completed,
        /// <summary>
        /// Single mode is not running.
        /// </summary>
        Idle,
        /// <summary>
        /// Single mode was stopped; the shown data is dropped.
        /// </summary>
        Stop,
    }
}
