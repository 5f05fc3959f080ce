/*
 * Three enumerations with explicit values starting at one, for alarm modes, objects and types.
 */
namespace JalvaRel.Data {
    public enum AlarmMode {
        MORE = 1,
        LESS = 2
    }

    public enum AlarmObject {
        DEVICE = 1,
        ITEM = 2,
        OBJECT = 3,
        LOG = 4
    }

    public enum AlarmType {
        WARNING = 1,
        ALARM = 2
    }
}
