/*
 * Compile-time counts that the CtRelay structs import with using static as SizeConst values.
 * Changing one changes the byte layout of every struct that uses it; for example, MaxLimit sizes
 * the P arrays in stChPDParameters and stChannelSetupInfo.
 */
namespace JalvaRel.Data.CtRelay
{
    public static class Consts
    {
        public const int MaxPDChannels = 3;
        public const int MaxLimit = 6;
        public const int MaxSpeedLimit = 2;
        public const int NoiseChsCount = 2;
        public const int RefChsCount = 2;
        public const int MaxMeasurementsPerDay = 50;
        public const int UartPorts = 2;
        public const int MaxBushingCountOnSide = 3;
        public const int MaxTransformerSide = 1;
        public const int TemperatureChannels = 1;
        public const int CurrentChannels = 4;
        public const int HumidityChannels = 1;
    }
}
