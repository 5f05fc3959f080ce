using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.Data
{
    /// <summary>
    /// Hands the numbered blocks of a device measurement to a signal handler: the first block of
    /// headerType as the header, every block of pulseType as pulse data, the first block of
    /// setupType as the setup. A type of -1 means the handler takes no such block.
    /// </summary>
    public static class PulseBlockSignalConverter
    {
        public static IPdDevice<T> GetSignalsFromBlocks<T>(IDeviceSignalHandler<T> handler, IEnumerable<IDataBlock> blocks, int headerType, int pulseType, int setupType,
            List<SignalHandlerDataBlock> otherBlocks = null) where T : IComplexPulse
        {
            var list = blocks.ToList();
            var header = list.FirstOrDefault(b => b.Type == headerType)?.GetData();
            var pulses = list.Where(b => pulseType >= 0 && b.Type == pulseType).Select(b => b.GetData()).ToList();
            var setup = setupType >= 0 ? list.FirstOrDefault(b => b.Type == setupType)?.GetData() : null;
            return handler.GetSignals(header, pulses, setup, null, null, otherBlocks);
        }
    }
}
