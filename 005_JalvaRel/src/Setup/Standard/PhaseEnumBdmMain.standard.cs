/*
 * One-byte phase codes: A is 0, B is 1, C is 3, so 2 names no member.
 */
namespace JalvaRel.Setup.Standard
{
    public enum PhaseEnumBdmMainStruct : byte
    {
        A = 0,
        B = 1,
        C = 3,
    }
}
