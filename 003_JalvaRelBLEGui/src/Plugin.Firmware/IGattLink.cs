using System;
using System.Threading.Tasks;

namespace Plugin.Firmware
{
    /// <summary>
    /// A GATT connection to one device, given by the platform (DependencyService, a new instance
    /// per operation).
    /// </summary>
    public interface IGattLink
    {
        Task<bool> ConnectAsync(string address, TimeSpan timeout);
        Task<byte[]> ReadAsync(Guid service, Guid characteristic, TimeSpan timeout);
        Task<bool> WriteAsync(Guid service, Guid characteristic, byte[] value, TimeSpan timeout);
        Task DisconnectAsync();
    }
}
