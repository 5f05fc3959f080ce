/*
 * Disposable data source, identified by Id and Name, polled asynchronously with a context,
 * declaring its parallel processing mode.
 */
using System;
using System.Threading.Tasks;

namespace JalvaRel.Vibration.Data
{
    public interface IDataProvider : IDisposable
    {
        DataProviderProcessingType ProcessingMode { get; }
        string Id { get; }
        string Name { get; }
        Task<DataProviderResult> PollAsync(DataProviderContext context);
    }
}
