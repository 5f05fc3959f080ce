/*
 * Asynchronously returns a list of MoistScannerData for all channels.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalvaRel.Data
{
    public interface IMoistScannerDataSource
    {
        Task<List<MoistScannerData>> GetAllChannels();
    }
}
