/*
 * Delegate type for IPulseGroupDetecter.Progress, carrying PulseGroupDetecterEventArgs.
 */
namespace JalvaRel.Data
{
    public delegate void PulseGroupDetecterEventHandler(object sender, PulseGroupDetecterEventArgs e);
}
