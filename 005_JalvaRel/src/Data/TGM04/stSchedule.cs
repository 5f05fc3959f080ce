/*
 * Two private bytes, hour then minute, packed into 2 bytes.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TGM04
{
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct stSchedule
    {
        private byte _hour;
        private byte _min;
    }
}
