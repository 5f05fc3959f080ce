/*
 * Byte codes for the measurement mode, with None placed last at 3.
 */
namespace JalvaRel.Data.I3 {
    public enum MeasureModeType : byte {
	    WithoutSignal = 0,
	    WithSignal = 1,
	    Route = 2,
        None = 3,
    };
}
