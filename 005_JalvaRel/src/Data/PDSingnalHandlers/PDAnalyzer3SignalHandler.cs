using System;

using JalvaRel.Data;

namespace JalvaRel.Data.PDSingnalHandlers
{
    /// <summary>
    /// Общий класс для взаимодействия с сигналами устройств: ИДР-1ч/6/15/30/45,
    /// ТДМ-8М, ТДМ-М4PD v2.XX и прочими на их основе.
    /// </summary>
    class PDAnalyzer3SignalHandler : TdmSignalHandler
    {
        /// <summary>
        /// Тип(название) производимого устройства, для которого предназначен данный SignalHandler
        /// </summary>
        public override string Type => "PDAnalyzer3";
    }
}
