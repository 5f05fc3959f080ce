using System;

namespace JalvaRel.Data
{
    /// <summary>
    /// Passed to an IIteratorMethod for each PRPD it processes.
    /// </summary>
    public class IteratorMethodArgs : EventArgs
    {
    }
}
