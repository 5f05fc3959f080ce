/*
 * Byte selector with two values, All at 0 and DiagnostOnly at 1.
 */
namespace JalvaRel.Data.I3 {
    public enum ThresholdsModeType : byte {
        All = 0,
        DiagnostOnly = 1,
    };
}
