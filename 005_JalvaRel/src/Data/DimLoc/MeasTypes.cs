/*
 * Measurement kinds are numbered 0 to 5 in order, but ACO2_Type is pinned to 7, so 6 has no name.
 */
namespace JalvaRel.Data.DimLoc {
    public enum MeasTypes {
        UHF_Type,
        HF_v_Type,
        HF_nc_Type,
        HF_db_Type,
        ACO_Type,
        Tuner_Type,
        ACO2_Type = 7,
    }
}
