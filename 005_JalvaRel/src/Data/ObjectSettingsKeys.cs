/*
 * Constant key strings for object settings; because they are const, their values are inlined into
 * callers at compile time.
 */
namespace JalvaRel.Data
{
    /// <summary>
    /// Ключи настроек объекта
    /// </summary>
    public static class ObjectSettingsKeys
    {
        public const string GeneralEquipmentType = "EQUIPMENT_TYPE";

        public const string LocationSettings3D = "3D_LOCATION_SETTINGS_MOTOR";
    }
}
