/*
 * Kinds of monitored equipment; Any is int.MinValue, so it cannot clash with the small real codes.
 */
namespace JalvaRel.Data
{
    /// <summary>
    /// Тип оборудования
    /// </summary>
    public enum GeneralEquipmentType
    {
        PowerTransformer = 0,
        GIS = 1,
        Engine = 2,
        Cable = 3,
        OverheadPowerLine = 4,
        Any = int.MinValue,
    }
}
