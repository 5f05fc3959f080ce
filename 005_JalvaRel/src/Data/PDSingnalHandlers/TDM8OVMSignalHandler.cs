using System;

using JalvaRel.Data;

namespace JalvaRel.Data.PDSingnalHandlers
{
    /// <summary>
    /// Общий класс для взаимодействия с сигналами устройств ТДМ-8М
    /// </summary>
    class TDM8OVMSignalHandler : CDMV2SignalHandler
    {
        /// <summary>
        /// Тип(название) производимого устройства, для которого предназначен данный SignalHandler
        /// </summary>
        public override string Type => "TDMM8OVM";
    }
}
