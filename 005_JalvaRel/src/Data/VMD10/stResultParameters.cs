using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.VMD10
{
    /// <summary>
    /// Analysis results of a VMD10 record (ComplexHeader.Results): the calculated PD parameters.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class stResultParameters
    {
        public stPDParametersCalc Calc;
    }
}
