using System.Collections.Generic;
using JalvaRel.Data.R2200;
using netExtensionLib.Std;

namespace JalvaRel.Data.PDSingnalHandlers
{
    /// <summary>
    /// Общий класс для взаимодействия с сигналами устройств: ИДР-1ч/6/15/30/45,
    /// ТДМ-8М, ТДМ-М4PD v2.XX и прочими на их основе.
    /// </summary>
    class R2200SignalHandler : IDeviceSignalHandler<IComplexPulse>
    {
        /// <summary>
        /// Тип(название) производимого устройства, для которого предназначен данный SignalHandler
        /// </summary>
        public string Type => "R2200";

        /// <summary>
        /// No setup block is needed, since GetSignals never reads it.
        /// </summary>
        public bool SetupNeeded => false;

        /// <summary>
        /// Получить список каналов работы ЧР с СР из бинарных данных (фактически - перевести в человеческий вид).
        /// Флаги активности измерений извлекается из самих данных по измерениям, производить
        /// </summary>
        /// <param name="header">Бинарное представление рабочих параметров измерений</param>
        /// <param name="pdPulseBlockData">Бинарное представление сырых данных 1 канала Импульсного блока</param>
        /// <param name="setup">Параметры измерительного модуля/парметры фильтрации (в бинарном представлении)</param>
        /// <param name="sourceData">Бинарное представление параметров (измерений) остальных каналов</param>
        /// <param name="matrix">Карта входов прибора (для определения, за какие каналы отвечают определенные</param>
        /// <param name="otherBlocks">Прочие блоки, не соответствующие блоку с информацией по измерениям и блокам данных,
        /// полученных с ИмпульсныхБлоков и с АМБ</param>
        /// входы прибора. null - если неизвестно).
        /// <returns>Список каналов, с указанием атрубта "работает/не работает"</returns>       
        public IPdDevice<IComplexPulse> GetSignals(byte[] header, List<byte[]> pdPulseBlockData, byte[] setup,
            byte[] sourceData, byte[] matrix, List<SignalHandlerDataBlock> otherBlocks)
        {
            // Only the header and the whole pulse block list reach the parser. setup, sourceData,
            // matrix and otherBlocks have no effect here.
            return header.Deserialize<stParameters>().GetPdChannelCollection(pdPulseBlockData);
        }
    }
}
