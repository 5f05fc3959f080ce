using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PDUnit.Communication.Data;
using PDUnit.Communication.IO;
using TCPChannel.IO;

namespace EmbeddedRobotics.Tests.PDUnitCommunication
{
    /// <summary>
    /// CloudClient's server role on 127.0.0.1: one CloudClient per accepted connection.
    /// </summary>
    internal sealed class CloudHost : IDisposable
    {
        private readonly ServerSocket _server;

        public CloudHost(IServerDataSource source, int port = 0)
        {
            _server = new ServerSocket { IP = new HostPortPair("127.0.0.1", port) };
            _server.ClientConnect += (s, c) =>
            {
                var session = new CloudClient(new ClientInterface(c)) { DataSource = source, Rtmp = "rtmp://127.0.0.1/live/" };
                session.PushReceived += (o, e) => Pushed.Add(e);
                Sessions.Enqueue(session);
            };
            _server.Active = true;
            SpinWait.SpinUntil(() => _server.Active, 3000);
            Port = ((IPEndPoint)((TcpListener)_server.PortObj).LocalEndpoint).Port;
        }

        public int Port { get; }

        public ConcurrentQueue<CloudClient> Sessions { get; } = new ConcurrentQueue<CloudClient>();

        public BlockingCollection<PushEventArgs> Pushed { get; } = new BlockingCollection<PushEventArgs>();

        public CloudClient NewClient() => new CloudClient(new ClientInterface("127.0.0.1", Port));

        public static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "pdcomm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public void Dispose() => _server.Dispose();
    }
}
