using System;

namespace JalvaRel.Data.Standard.IRT
{
    /// <summary>
    /// Enable bits of the IRT file header, one byte.
    /// </summary>
    [Flags]
    public enum T_IRT_Enables : byte
    {
        None = 0
    }
}
