/*
 * Four consecutive ushort fields make an 8-byte record with 2-byte alignment, which
 * stSingleTDRParam embeds whole.
 */
namespace JalvaRel.Data.CDMv2
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stTDRWindowParam
    {
        public ushort PhaseFrom;
        public ushort PhaseTo;
        public ushort Trigger;
        public ushort TriggerMax;
    }
}
