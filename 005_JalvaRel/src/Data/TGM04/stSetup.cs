using System.Runtime.InteropServices;

namespace JalvaRel.Data.TGM04
{
    /// <summary>
    /// TGM-04 setup record, 4324 bytes: the daily schedule, the rest of the settings as raw bytes,
    /// and the CRC. Read with StructClassSerializer, so it is a class.
    /// </summary>
    public class stSetup
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public stSchedule[] Schedule;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4274)]
        public byte[] Data;
        public ushort CRC;
    }
}
