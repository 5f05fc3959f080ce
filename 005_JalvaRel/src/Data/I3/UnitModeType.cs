/*
 * Byte codes for how values are shown: power, power in dB, or pulses.
 */
namespace JalvaRel.Data.I3 {
    public enum UnitModeType : byte {
        Power = 0,
        Power_dB = 1,
        Pulse = 2,
    };
}
