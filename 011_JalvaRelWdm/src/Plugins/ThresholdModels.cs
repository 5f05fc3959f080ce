/*
 * Declares threshold severity levels and comparison kinds: delta, more than and less than.
 */
namespace JalvaRel.Wdm.Plugins
{
    public enum ThresholdViewModelLevel : byte
    {
        None,
        Warning,
        Alarm,
    }

    public enum ThresholdViewModelSign
    {
        Delta,
        More,
        Less,
    }
}
