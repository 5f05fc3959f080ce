/*
 * Raw RFID content of 320 bytes: a 64-byte serial number, then a 256-byte nameplate.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.I3 {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct stRFID {
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
      public byte[] SerialNumber;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
      public byte[] Nameplate;
    }
}
