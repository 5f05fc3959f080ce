// Stand-in for the cloud file server: accepts connections on 127.0.0.1 and gives each its own
// CloudClient in the server role, over a UserDirectoryDatabase; pushed files are stored in the
// user's folder.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PDUnit.Communication;
using PDUnit.Communication.Data;
using PDUnit.Communication.IO;
using TCPChannel.IO;

namespace CloudServer
{
    public sealed class CloudHost : IDisposable
    {
        private readonly ServerSocket _server;
        private readonly UserDirectoryDatabase _source;
        private readonly ConcurrentDictionary<Guid, CloudClient> _sessions = new ConcurrentDictionary<Guid, CloudClient>();
        private readonly Timer _sweep;

        public CloudHost(string dataFolder, int port)
        {
            _source = new UserDirectoryDatabase(Path.Combine(dataFolder, "users.xml"), Path.Combine(dataFolder, "users"));
            _server = new ServerSocket { IP = new HostPortPair("127.0.0.1", port) };
            _server.Error += (s, e) => Console.WriteLine($"server error: {e.Message}");
            _server.ClientConnect += (s, c) =>
            {
                var session = new CloudClient(new ClientInterface(c)) { DataSource = _source };
                session.PushReceived += Session_PushReceived;
                _sessions[c.Id] = session;
                Console.WriteLine($"connected {((Socket)c.PortObj).RemoteEndPoint}");
            };
            _server.ClientDisconnect += (s, c) =>
            {
                if (_sessions.TryRemove(c.Id, out _))
                    Console.WriteLine("disconnected");
            };
            _server.Active = true;
            if (!SpinWait.SpinUntil(() => _server.Active, 5000))
                throw new InvalidOperationException($"cannot listen on 127.0.0.1:{port}");
            Port = ((IPEndPoint)((TcpListener)_server.PortObj).LocalEndpoint).Port;
            // a session that sent nothing for CloudClient.IsInactive's 30 s is dropped
            _sweep = new Timer(_ => DropInactive(), null, 10000, 10000);
        }

        private void DropInactive()
        {
            foreach (var session in _sessions.Values)
            {
                if (session.IsInactive && session.CommunicationInterface is IDisconnectable d)
                    d.Disconnect();
            }
        }

        public int Port { get; }

        private void Session_PushReceived(object sender, PushEventArgs e)
        {
            try
            {
                var name = e.File.Items[0].Path;
                var path = _source.GetAbsolutePath(e.User, name.Replace('\\', Path.DirectorySeparatorChar));
                if (!_source.Controller.PermissionManager.CanWrite(e.User, Path.GetDirectoryName(path)))
                {
                    Console.WriteLine($"{e.User.UserID}: no write permission for {name}");
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                System.IO.File.WriteAllBytes(path, e.Data);
                Console.WriteLine($"{e.User.UserID}: stored {name} ({e.Data.Length} bytes)");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"push failed: {ex.Message}");
            }
        }

        public void Dispose()
        {
            _sweep.Dispose();
            _server.Dispose();
        }
    }
}
