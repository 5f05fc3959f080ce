/*
 * Byte codes for a channel's network phase: three single phases, then three pairs.
 */
namespace JalvaRel.Data.IDR {
    public enum eCHPhase : byte {
	    А = 0,
	    B = 1,
	    C = 2,
	    AB = 3,
	    AC = 4,
	    BC = 5,
    };
}
