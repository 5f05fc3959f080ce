// Stands in for NModbus4's Modbus.IO.IStreamResource and the maker's fork additions
// (FrameLimit, IStreamResourceReconnect, IStreamResourceDeviceReset, IUsbAdapter).
using System;

namespace Modbus.IO
{
    /// <summary>The byte link a Modbus transport runs over.</summary>
    public interface IStreamResource : IDisposable
    {
        int InfiniteTimeout { get; }
        int ReadTimeout { get; set; }
        int WriteTimeout { get; set; }
        void DiscardInBuffer();
        /// <summary>Reads up to count bytes; throws TimeoutException when none arrive in ReadTimeout.</summary>
        int Read(byte[] buffer, int offset, int count);
        void Write(byte[] buffer, int offset, int count);
        /// <summary>Largest frame the link carries; null means no cap.</summary>
        int? FrameLimit { get; }
    }

    /// <summary>A link that can be opened again after it stopped answering.</summary>
    public interface IStreamResourceReconnect : IStreamResource
    {
        void TryReconnect();
    }

    /// <summary>A link whose device may be reset after a failed transfer.</summary>
    public interface IStreamResourceDeviceReset
    {
        bool ResetEnabled { get; set; }
    }

    /// <summary>Marks a USB link.</summary>
    public interface IUsbAdapter : IStreamResource
    {
    }
}
