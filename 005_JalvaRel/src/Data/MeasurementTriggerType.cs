/*
 * A byte code for how a measurement was triggered: default or watch.
 */
namespace JalvaRel.Data
{
    public enum MeasurementTriggerType : byte
    {
        Default = 0,
        Watch = 1,
    }
}
