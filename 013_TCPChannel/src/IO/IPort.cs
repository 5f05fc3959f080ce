using System;

namespace TCPChannel.IO
{
    /// <summary>
    /// Port contract of a TCP channel end: ClientSocket and ServerSocket implement it.
    /// </summary>
    public interface IPort : IDisposable
    {
        event ChangeActive ChangeActive;

        event Error Error;

        event ReadData ReadData;

        bool Active { get; set; }

        Guid Id { get; }

        object Tag { get; set; }

        object PortObj { get; set; }

        void WriteData(byte[] buffer);
    }
}
