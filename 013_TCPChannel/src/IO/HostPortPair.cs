/*
 * A mutable host and port pair used as a connection target, compared by value and printed as
 * host:port.
 */
namespace TCPChannel.IO
{
    public sealed class HostPortPair
    {
        public HostPortPair(string host, int port)
        {
            Host = host;
            Port = port;
        }

        public bool IsEqualsTo(HostPortPair other)
        {
            if (other == null)
                return false;
            return Port == other.Port && Host == other.Host;
        }

        /// <summary>
        /// Invalid means a negative port or a null or empty host; ports above 65535 are not
        /// rejected here.
        /// </summary>
        public bool IsInvalid => Port < 0 || string.IsNullOrEmpty(Host);
        public string Host { get; set; }
        public int Port { get; set; }

        public override string ToString()
        {
            return $"{Host}:{Port}";
        }
    }
}
