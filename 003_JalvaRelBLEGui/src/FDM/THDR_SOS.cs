using System.Runtime.InteropServices;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// System header that opens an FDM packet: the packet length, then its CRC in bytes 4 and 5.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct THDR_SOS
    {
        public uint Length;
        public ushort CRC;
        public ushort ID;
    }
}
