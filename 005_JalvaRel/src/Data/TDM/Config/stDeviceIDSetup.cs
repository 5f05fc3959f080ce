/*
 * Device identity block of 128 unpadded bytes: a 32-bit number, three 20-byte ID fields and 64
 * reserved bytes.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stDeviceIDSetup
    {
        public uint DeviceNumber;

        /// <summary>
        /// Held as raw bytes; the encoding and padding of the 20 bytes are left to the code that
        /// fills them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.ID_Str_Len)]
        public byte[] CustomerID;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.ID_Str_Len)]
        public byte[] PlantID;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.ID_Str_Len)]
        public byte[] ObjectID;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] reserved;
    }
}
