/*
 * 16-bit phase codes for one, two or all phases; UNDEFINED and NotDefined share the value 65535.
 */
namespace JalvaRel.Data
{
    /// <summary>
    /// Фаза канала
    /// </summary>
    public enum ChannelPhase : ushort
    {
        A = 0,
        B = 1,
        C = 2,
        AB = 3,
        AC = 4,
        BC = 5,
        UNDEFINED = 65535,
        ABC = 6,
        NotDefined = UNDEFINED,
    }
}
