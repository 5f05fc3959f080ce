/*
 * A signal handler that can also build the device directly from a sequence of data blocks.
 */
using System.Collections.Generic;

namespace JalvaRel.Data
{
    public interface IDeviceSignalHandlerDataBlock<T> : IDeviceSignalHandler<T> where T : IComplexPulse
    {
        IPdDevice<T> FromDataBlocks(IEnumerable<IDataBlock> dataBlocks);
    }
}
