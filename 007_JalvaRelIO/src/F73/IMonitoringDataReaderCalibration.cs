namespace JalvaRel.IO.F73
{
    /// <summary>
    /// Calibrate returns nothing, so a failure can surface only as an exception or a reader event.
    /// </summary>
    public interface IMonitoringDataReaderCalibration : IMonitoringDataReader
    {
        /// <summary>
        /// Выполяет калибровку указанного канала
        /// </summary>
        /// <param name="ncVFactor">Значение kNC</param>
        /// <param name="channel">Номер канала</param>
        void Calibrate(double ncVFactor, int channel);
    }
}
