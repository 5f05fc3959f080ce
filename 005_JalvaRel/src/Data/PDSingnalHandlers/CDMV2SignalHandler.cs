using System.Linq;
using netExtensionLib.Std;
using JalvaRel.Data.CDMv2;
using System;
using System.Collections.Generic;

namespace JalvaRel.Data.PDSingnalHandlers
{
    /// <summary>
    /// Общий класс для взаимодействия с сигналами устройств: ИДР-1ч/6/15/30/45,
    /// ТДМ-8М, ТДМ-М4PD v2.XX и прочими на их основе.
    /// </summary>
    class CDMV2SignalHandler : IDeviceSignalHandler<IComplexPulse>, IPdSetupInfoResolver<IComplexPulse>, IDeviceSignalHandlerDataBlock<IComplexPulse>
    {
        /// <summary>
        /// Настройки устройства считаются получено на основании данных уже существующих СР
        /// </summary>
        public bool SetupNeeded => false;

        /// <summary>
        /// Тип(название) производимого устройства, для которого предназначен данный SignalHandler
        /// </summary>
        public virtual string Type => "CDM-6/15/30/45";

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
            // Only the first pulse block is parsed. An empty list hands null to the parser, and a
            // null list throws ArgumentNullException from FirstOrDefault.
            return header.Deserialize<stParameters>()
                .GetPdChannelCollection(pdPulseBlockData.FirstOrDefault(), sourceData, matrix, otherBlocks);
        }

        /// <summary>
        /// Возвращает настойки, с которыми производился прием СР (если могут быть извлечены из бинарного представления pdParams)
        /// </summary>
        /// <param name="header"></param>
        /// <param name="setup"></param>
        /// <returns></returns>
        public PdSetupInfo GetPdSetupInfo(byte[] header, byte[] setup)
        {
            // A missing header yields null. The setup argument is never read.
            if (header == null)
                return null;
            stParameters measInfo = header.Deserialize<stParameters>();
            // The channel count comes from the PDTableParam length, and every per-channel array
            // here is sized to it.
            var enableds = new bool[measInfo.PDParameters.PDTableParam.Length];
            for (int i = 0; i < measInfo.PDParameters.PDTableParam.Length; i++)
            {
                // A channel counts as enabled only when On is above zero.
                enableds[i] = measInfo.PDParameters.PDTableParam[i].On > 0;
            }
            // PDI_t and PSpeed[1] are divided by 100, so PDI_t 150 gives 1.5. PDI is taken
            // unscaled, unlike in the CDM-45 handler.
            PdSetupInfo res =
                new PdSetupInfo(enableds, measInfo.PDParameters.PDTableParam.Select(p => p.PDI_t / 100.0).ToArray(),
                    measInfo.PDParameters.PSpeed[1] / 100.0, new ushort[measInfo.PDParameters.PDTableParam.Length],
                    measInfo.PDParameters.PDTableParam.Select(p => (double)p.Q02mV).ToArray(),
                    measInfo.PDParameters.PDTableParam.Select(p => (double)p.PDI).ToArray());
            // The jump arrays are filled after construction and copied without scaling.
            res.PDIJump = new double[measInfo.PDParameters.PDTableParam.Length];
            res.Q02Jump = new double[measInfo.PDParameters.PDTableParam.Length];
            for (int i = 0; i < measInfo.PDParameters.PDTableParam.Length; i++)
            {
                res.PDIJump[i] = measInfo.PDParameters.PDTableParam[i].PDI_j;
                res.Q02Jump[i] = measInfo.PDParameters.PDTableParam[i].Q02_j;
            }

            // Q02 becomes mV times sensitivity over 1000, so 50 mV at sensitivity 800 gives 40.
            for (int i = 0; i < res.Q02.Length; i++)
            {
                res.Q02[i] = res.Q02[i] * (double)measInfo.PDParameters.PDTableParam[i].ChannelSensitivity / 1000.0;
            }
            return res;
        }

        /// <summary>
        /// Only type 8 blocks are forwarded as extra blocks.
        /// </summary>
        private static List<SignalHandlerDataBlock> GetOtherBlocks(IEnumerable<IDataBlock> blocks)
        {
            return blocks.Where(b =>
            {
                switch (b.Type)
                {
                    case 8:
                        return true;

                    default:
                        return false;
                }
            }).Select(b => new SignalHandlerDataBlock(b.GetData(), b.Type)).ToList();
        }

        public IPdDevice<IComplexPulse> FromDataBlocks(IEnumerable<IDataBlock> dataBlocks)
        {
            // dataBlocks is enumerated both here and in GetOtherBlocks, so it must yield the same
            // blocks on each pass.
            return PulseBlockSignalConverter.GetSignalsFromBlocks<IComplexPulse>(this, dataBlocks, 1, 2, 4,
                GetOtherBlocks(dataBlocks));
        }
    }
}
