/*
 * Byte codes for scale behaviour: fixed, automatic or positive-only.
 */
namespace JalvaRel.Data.I3 {
    public enum ScaleModeType : byte {
        Fixed = 0,
        Auto = 1,
        PlusOnly = 2,
    };
}
