/*
 * Array lengths shared by the setup layout; changing one moves every later field offset.
 */
namespace JalvaRel.Setup.Standard
{
    public static class SetTdmm5v2Const
    {
        public const int MaxMeasurementsPerDay = 50;
        public const int BOARD_USART_CNT = 2;
        public const int MAX_REAL_CHANNELS = 17;
        public const int MAX_KOF = 6;
        public const int MAX_DY = 9;
    }
}
