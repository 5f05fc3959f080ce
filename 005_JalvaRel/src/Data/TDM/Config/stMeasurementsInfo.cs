/*
 * One schedule time as two bytes, hour then minute, with no padding.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stMeasurementsInfo
    {
        public byte Hour;

        public byte Min;
    }
}
