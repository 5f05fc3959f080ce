/*
 * Declares two equipment choices with implicit values 0 and 1, so a default instance is Any.
 */
namespace JalvaRel.Data.Processing
{
    public enum PDSensorEquipment
    {
        Any,
        Motor,
    }
}
