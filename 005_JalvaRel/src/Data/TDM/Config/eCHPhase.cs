/*
 * Channel phase codes, each stored as one byte because the enum's base type is byte.
 */
namespace JalvaRel.Data.TDM.Config
{
    public enum eCHPhase : byte
    {
        А = 0,
        B = 1,
        C = 2,

        AB = 3,
        AC = 4,
        BC = 5
    }
}
