/*
 * Fixed counts for TDMM3V2 data, kept separate from the TDM StructConstants.
 */
namespace JalvaRel.Data.TDMM3V2
{
    public static class Constants
    {
        public const byte ADEsNumber = 4;
        public const byte MaxTransformerSides = 2;
        public const byte MaxBushingCountOnSide = 3;
    }
}
