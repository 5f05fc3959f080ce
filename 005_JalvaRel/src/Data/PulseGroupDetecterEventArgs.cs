using System;

namespace JalvaRel.Data
{
    /// <summary>
    /// Progress of an IPulseGroupDetecter.
    /// </summary>
    public class PulseGroupDetecterEventArgs : EventArgs
    {
    }
}
