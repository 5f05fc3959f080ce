/*
 * Without a StructLayout attribute, default sequential layout applies. Each field sits on its
 * natural boundary, so the 12 bytes have no gaps.
 */
namespace JalvaRel.Data.TDM.Config
{
    public struct stMonitoringSetup
    {
        public ushort SignalPoints;
        public ushort HFTrigger;
        public byte MonitoringON;
        public byte SaveOption;
        public byte InputDivider;
        public byte AutoNoiseOnOff;
        public ushort PDNoisePulses;
        public ushort AutoHFTriggerAdd;
    }
}
