using System.Runtime.InteropServices;

namespace JalvaRel.Data.Tim3.PDParams
{
    /// <summary>
    /// Results of one TIM3 PD channel.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChPDParameters
    {
        public float ChannelSensitivity;
        public float Q02mV;
        public uint PDI;
        public ushort PDI_t;
        public ushort CHPhase;
    }
}
