/*
 * Byte codes for how a reflectogram capture was triggered.
 */
namespace JalvaRel.Data
{
    public enum RfmTriggerType : byte
    {
        Default = 0,
        Average = 1,
        ScanPulse = 4,
        NonScheduleTrigger = 3,
    }
}
