namespace JalvaRel.Data.VMD10
{
    /// <summary>
    /// Содержит глобальные константы. 
    /// </summary>
    public static class GlobalConstants
    {
        /// <summary>
        /// Максимальное количество сторон - Трансформатор / Реактор.
        /// </summary>
        public const ushort MaxTransformerSide = 1;

        /// <summary>
        /// Максимальное количество вводов на строну.
        /// </summary>
        public const ushort MaxBushingCountOnSide = 3;

        /// <summary>
        /// Максимальное количество каналов ЧР.
        /// </summary>
        public const ushort MaxPDChannels = 6;

        /// <summary>
        /// Максимальная длина кэша вычисления скорости импульсов.
        /// </summary>
        public const ushort MaxSpeedLimit = 2;

        /// <summary>
        /// The number of PD boards.
        /// </summary>
        public const ushort MaxPDBoards = 2;

        /// <summary>
        /// Максимальное количество фильтров.
        /// </summary>
        public const ushort MaxFilters = 16;

        /// <summary>
        ///  Максимальная длина списка с настройками временного фильтра.
        /// </summary>
        public const ushort MaxFilterLevels = 6;

        /// <summary>
        /// длина списка с настройками подавителя рабочего шума.
        /// </summary>
        public const ushort MaxFilterLevelsAdd = 2;

        /// <summary>
        /// MaxLimit and MaxDeep are limits used by this device family.
        /// </summary>
        public const ushort MaxLimit = 6;
        public const ushort MaxDeep = 4;

        /// <summary>
        /// Command codes are 16 bits, mostly spaced by 0x10 in the 0x73xx to 0x74xx range.
        /// </summary>
        public const ushort cmndExternalControl = 0x7300;
        public const ushort cmndGetState = 0x7310;
        public const ushort cmndSetMesurementParams = 0x7320;
        public const ushort cmndSetMesurementPDParams = 0x7330;
        public const ushort cmndStartExtMeasurement = 0x7340;
        public const ushort cmndGetMesurementResult = 0x7350;
        public const ushort cmndGetPDsCommom = 0x7360;
        public const ushort cmndGetPDsPulses = 0x7370;
        public const ushort cmndGetMesurementPDParams = 0x7380;
        /// <summary>
        /// This one falls outside the 0x73xx to 0x74xx sequence used by the others.
        /// </summary>
        public const ushort cmndGetPartOfMeasurement = 0x7040;
        public const ushort cmndGetCalibration = 0x7390;
        public const ushort cmndSetCalibration = 0x7400;
        public const ushort cmndSaveCalibration = 0x7410;
    }
}
