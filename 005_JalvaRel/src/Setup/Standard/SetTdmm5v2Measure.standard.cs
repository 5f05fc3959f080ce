/*
 * Two-byte hour and minute pair, one entry of a measurement schedule.
 */
namespace JalvaRel.Setup.Standard
{
    public struct SetTdmm5v2Measure
    {
        public byte Hour;
        public byte Min;
    }
}
