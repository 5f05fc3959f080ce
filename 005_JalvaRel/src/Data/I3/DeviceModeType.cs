/*
 * Byte-sized operating levels for the device, numbered 0 to 2.
 */
namespace JalvaRel.Data.I3 {
    public enum DeviceModeType : byte {
	    Indicator = 0,     // Индикаторный
	    Diagnost = 1,     // Диагностический
	    Expert = 2,     // Экспертный
    };
}
