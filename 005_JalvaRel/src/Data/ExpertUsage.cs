/*
 * Byte codes for the measurement kind an expert evaluation applies to; 0 means all and 255 means
 * undefined.
 */
namespace JalvaRel.Data
{
    public enum ExpertUsage : byte
    {
        UHF = 1,
        HF = 2,
        AA = 3,
        AE = 4,
        TEV = 5,
        Type6 = 6,
        Type7 = 7,
        Type8 = 8,
        Type9 = 9,
        Type10 = 10,
        Type11 = 11,
        Type12 = 12,
        Type13 = 13,
        Type14 = 14,
        Type15 = 15,
        Type16 = 16,
        Undefined = 255,
        All = 0,
        /// <summary>
        /// Hf and Uhf are aliases that equal HF (2) and UHF (1).
        /// </summary>
        Hf = HF,
        Uhf = UHF,
        Laboratory = 17,
        Corona = 18,
        Ie = 19,
    }
}
