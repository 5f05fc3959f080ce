/*
 * Register transfer entry with Pack = 1, so there is no padding: six ushorts take bytes 0–11,
 * Factor takes 12–15 and Reserve 16–17, 18 bytes in all.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RegistersTransferTdmm0Struct : IReportBlock
    {
        public ushort Number;
        public ushort IsOn;
        public ushort ProviderAddress;
        public ushort ProviderRegister;
        public ushort ReceiverAddress;
        public ushort ReceiverRegister;
        public float Factor;
        public ushort Reserve;
    }
}
