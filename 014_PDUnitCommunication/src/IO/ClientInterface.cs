using TCPChannel.IO;

namespace PDUnit.Communication.IO
{
    /// <summary>
    ///     ClientInterface - Client socket interface class.
    /// </summary>
    public class ClientInterface : TcpInterface
    {
        /// <summary> Instantiate ClientInterface. </summary>
        /// <param name="host"> The host name or IP address. </param>
        /// <param name="port"> The port - optional, default = 10010. </param>
        public ClientInterface(string host, int port = 10010) : base(host, port)
        {
        }

        /// <summary>
        ///     Instantiate ClientInterface, this version takes an external port instance.
        /// </summary>
        /// <param name="port"> The port. </param>
        public ClientInterface(IPort port) : base(port)
        {
        }

        /// <summary>   Turn Nagle algorithm off (or on). The algorithm buffers small messages and sends them on
        ///             tick boundaries - turning Nagle off will allow the messages to be send of right away. </summary>
        ///
        /// <value> true if Nagle algorithm is off, false if Nagle algorithm is on. </value>
        public override bool NagleNoDelay
        {
            // Reads false whenever Port is not a ClientSocket, such as an externally supplied
            // IPort, so false here does not prove Nagle is on.
            get { return (Port as ClientSocket)?.NoDelay == true; }
            set
            {
                // For any other port type the assignment is silently dropped, so a value set here
                // may not read back.
                if (Port is ClientSocket s)
                {
                    s.NoDelay = value;
                }
            }
        }

        /// <inheritdoc />
        protected override IPort Init(string host, int port)
        {
            // The socket takes the host and port as its single endpoint pair.
            return new ClientSocket
            {
                IP = new HostPortPair(host, port)
            };
        }
    }
}
