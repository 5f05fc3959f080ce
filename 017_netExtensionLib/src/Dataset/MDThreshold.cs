using System.Runtime.InteropServices;

namespace netExtensionLib.Dataset
{
    /// <summary>
    /// Wire form of one MultipurposeDatasetThrehold: value = raw * A + B compared with Reference;
    /// Flags holds the 16 flag bits.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MDThreshold
    {
        public float A;
        public float B;
        public ushort Address;
        public ushort Group;
        public float Reference;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] Flags;
    }
}
