using System.Threading.Tasks;

namespace JalvaRel.IO.F73
{
    public interface IMonitoringDataReaderRestart : IMonitoringDataReader
    {
        /// <summary>
        /// Отправляет команду на перезагрузку устройства
        /// </summary>
        /// <returns>True - OK</returns>
        Task<bool> SendStartCommand();
    }
}
