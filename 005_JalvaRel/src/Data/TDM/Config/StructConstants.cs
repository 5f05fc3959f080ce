/*
 * Fixed element counts that size the marshalled arrays of the TDM configuration structures. Each
 * value is read through a MarshalAs SizeConst, so changing one changes the byte layout of every
 * struct that uses it.
 */
namespace JalvaRel.Data.TDM.Config
{
    /// <summary>
    /// Содержит константы типов, которые фигурируют в описании структур.
    /// </summary>
    public static class StructConstants
    {
        public const ushort CCSides = 1;
        public const ushort MaxGases = 32;
        public const ushort ID_Str_Len = 20;
        public const ushort MaxTransformerSide = 2;
        public const ushort MaxBushingCountOnSide = 3;
        public const ushort HumidityChannels = 1;
        /// <summary>
        /// Sizes both TemperatureK and TemperatureB in stAnalogCalibration, at seven floats each.
        /// </summary>
        public const ushort TemperatureChannels = 7;
        public const ushort CurrentChannels = 3;
        public const ushort MaxFilters = 16;
        public const ushort MaxFilterLevels = 6;
        public const ushort MaxFilterLevelsAdd = 2;
        public const ushort MaxLimit = 6;
        public const ushort MaxSpeedLimit = 2;
        public const ushort MaxPDChannels = 6;
        public const ushort MaxPDBoards = 2;
        /// <summary>
        /// Fifty Hour/Min pairs of two bytes each make the 100-byte schedule table in
        /// stDeviceSetupInfo.
        /// </summary>
        public const ushort MaxMeasurementsPerDay = 50;
        public const ushort ModBusPorts = 1;
        public const ushort MaxStrLenEnterprise = 13;
        public const ushort MaxStrLenObject = 8;
        public const ushort MaxStrLenSheme = 8;
        public const ushort Mac_Addres = 6;
        public const ushort GateWay = 4;
        public const ushort NetMask = 4;
    }
}
