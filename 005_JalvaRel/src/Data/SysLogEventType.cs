/*
 * System log event kinds; only a subsystem result kind exists.
 */
namespace JalvaRel.Data
{
    public enum SysLogEventType
    {
        SubsystemResult = 0,
    }
}
