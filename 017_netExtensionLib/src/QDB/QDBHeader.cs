using System.Runtime.InteropServices;

namespace netExtensionLib.QDB
{
    /// <summary>
    /// Fixed-size header at offset 0 of a QDB file.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct QDBHeader
    {
        public byte Version;
        public long IndexOffset;
        public byte HasFooter;
        public int FooterSize;
        public long FooterOffset;
    }
}
