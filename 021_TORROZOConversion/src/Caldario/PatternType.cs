/*
 * Pattern type codes grouped by sixteens: each family takes a multiple of 16 as its Multi code,
 * and a small added offset picks a pattern; for example, 33 = 32 + 1 is UHF_PRPD.
 */
namespace TORROZO.Conversion.Caldario
{
    public enum PatternType : int
    {
        //Multi patterns
        Multi = 0,

        // HF patterns
        HF_Multi = 16,
        HF_PRPD = 17,
        HF_PRPS = 18,
        HF_Waveform = 19,

        // UHF patterns
        UHF_Multi = 32,
        UHF_PRPD = 33,
        UHF_PRPS = 34,
        UHF_Peak = 35,

        // AC patterns
        AC_Multi = 48,
        AC_Feature = 49,
        AC_Phase = 50,
        AC_Pulse = 51,
        AC_Waveform = 52,

        // TEV patterns
        TEV_Multi = 64,
        TEV_Amp = 65,
        TEV_PRPD = 66,
        TEV_PRPS = 67
    }
}
