/*
 * Eight consecutive 16-bit values; with no StructLayout attribute, default sequential layout
 * places them in 16 bytes without gaps.
 */
namespace JalvaRel.Data.TDM
{
    public struct stVersionDevice
    {
        public ushort Measurement;
        public ushort CPU_D_Processor;
        public ushort CPU_D_Altera1;
        public ushort CPU_D_Altera2;
        public ushort PCB1__Processor;
        public ushort PCB1__Altera;
        public ushort PCB2__Processor;
        public ushort PCB2__Altera;
    }
}
