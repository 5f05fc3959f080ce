/*
 * Byte codes 0 to 5 for measurement units, with pC last.
 */
namespace JalvaRel.Data.I3 {
    public enum UnitType : byte {
        mWs = 0,
        uWs = 1,
        dBm = 2,
        dBmV = 3,
        dBuV = 4,
        pC = 5,
    }
}
