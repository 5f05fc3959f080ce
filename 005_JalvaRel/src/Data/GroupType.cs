/*
 * Unsigned codes from 1 to 6 that classify a data group's purpose.
 */
namespace JalvaRel.Data
{
    public enum GroupType : uint
    {
        Diagnostic = 1,
        Archive = 2,
        Current = 3,
        Setup = 4,
        Monitoring = 5,
        MonitoringCurrent = 6,
    }
}
