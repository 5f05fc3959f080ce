/*
 * Byte codes for headphone output; None comes after both audio modes, at 2.
 */
namespace JalvaRel.Data.I3 {
    public enum HeadphoneModeType : byte {
	    Direct = 0,     // Прямой
	    Simulate = 1,     // Модулированный
	    None = 2,     // нет
    };
}
