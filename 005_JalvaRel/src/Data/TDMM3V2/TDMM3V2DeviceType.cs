/*
 * Distinguishes V2 from V3 devices by the int values 0 and 1.
 */
namespace JalvaRel.Data.TDMM3V2{
    public enum TDMM3V2DeviceType
    {
        V2 = 0,
        V3 = 1
    }
}
