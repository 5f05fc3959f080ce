/*
 * Turns raw header, pulse blocks, setup, source, matrix and other blocks into a device with pulses
 * of type T.
 */
using System.Collections.Generic;

namespace JalvaRel.Data
{
    public interface IDeviceSignalHandler<T> where T : IComplexPulse
    {
        bool SetupNeeded { get; }

        string Type { get; }

        IPdDevice<T> GetSignals(byte[] header, List<byte[]> pdPulseBlockData, byte[] setup, byte[] sourceData, byte[] matrix, List<SignalHandlerDataBlock> otherBlocks);
    }
}
