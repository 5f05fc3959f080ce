using System.Collections.Generic;

namespace TCPChannel.IO
{
    /// <summary>
    /// A port that holds connected client ports (ServerSocket).
    /// </summary>
    public interface IPortClients
    {
        event ClientStateChange ClientConnect;

        event ClientStateChange ClientDisconnect;

        IEnumerable<IPort> ConnectedClients { get; }

        void DisconnectClient(IPort port);
    }
}
