/*
 * Holds only a 64-byte reserved block for analog calibration, marshaled with 4-byte packing, and
 * has no named fields.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDM30
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stAnalogCalibration
    {
        /// <summary>
        /// резерв 
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] Reserved; //16*4
    }
}
