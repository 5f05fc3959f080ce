using System.Net;

namespace PDUnit.Communication
{
    /// <summary>
    /// A server found on the network: its title and address.
    /// </summary>
    public class ServerInfo
    {
        public string Title { get; set; }

        public IPEndPoint IP { get; set; }
    }
}
