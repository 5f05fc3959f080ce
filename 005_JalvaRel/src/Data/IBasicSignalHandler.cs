/*
 * Parses raw bytes into header data for the device type it declares.
 */
using System.Collections.Generic;

namespace JalvaRel.Data
{
    public interface IBasicSignalHandler
    {
        string DeviceType { get; }

        IBasicSignalProcessingResult GetHeaderData(IEnumerable<byte> data);
    }
}
