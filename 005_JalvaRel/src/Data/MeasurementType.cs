/*
 * Byte codes for the measured quantity and its unit; 254 marks undefined and 255 marks default.
 */
namespace JalvaRel.Data
{
    /// <summary>
    /// Тип измерения
    /// </summary>
    public enum MeasurementType : byte
    {
        HF = 0,
        UHF = 1,
        ACO_dBAE = 2,
        ACO_V = 3,
        ACO_dBmkV = 4,
        ACO_mV = 5,
        dBmV = 6,
        Percent = 7,
        HFCT = 8,
        Millivolt = 9,
        None = 10,
        LaboratoryHF = 11,
        Undefined = 254,
        DEFAULT = 255,
    }
}
