using System;

namespace JalvaRel.Data.RFM
{
    /// <summary>
    /// CWT processing progress (CWTProgressEventHandler).
    /// </summary>
    public class CWTProgressEventArgs : EventArgs
    {
    }
}
