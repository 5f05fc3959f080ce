using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using TCPChannel.IO;
using Xunit;

namespace EmbeddedRobotics.Tests.TcpChannel
{
    public class TcpChannelTests
    {
        private static T Take<T>(BlockingCollection<T> queue)
        {
            Assert.True(queue.TryTake(out var item, 10000), "timed out");
            return item;
        }

        [Fact]
        public void ClientAndServerExchangeBytesAndSeeConnectAndDisconnect()
        {
            var events = new BlockingCollection<string>();
            var serverGot = new BlockingCollection<byte[]>();
            var clientGot = new BlockingCollection<byte[]>();
            var errors = new ConcurrentQueue<Exception>();

            using var server = new ServerSocket { IP = new HostPortPair("127.0.0.1", 0) };
            server.ChangeActive += p => events.Add(p.Active ? "server up" : "server down");
            server.ClientConnect += (s, c) => events.Add("client connected");
            server.ClientDisconnect += (s, c) => events.Add("client disconnected");
            server.ReadData += (sender, data) =>
            {
                // the sender is the connected client, so the answer goes to it alone
                if (sender is ClientSocket)
                {
                    serverGot.Add(data);
                }
                sender.WriteData(data.Reverse().ToArray());
            };
            server.Error += (s, e) => errors.Enqueue(e);
            server.Active = true;
            Assert.Equal("server up", Take(events));
            var port = ((IPEndPoint)((TcpListener)server.PortObj).LocalEndpoint).Port;

            var client = new ClientSocket { IP = new HostPortPair("127.0.0.1", port) };
            var clientEvents = new BlockingCollection<bool>();
            client.ChangeActive += p => clientEvents.Add(p.Active);
            client.ReadData += (s, data) => clientGot.Add(data);
            client.Active = true;
            Assert.True(Take(clientEvents));
            Assert.Equal("client connected", Take(events));

            client.WriteData(new byte[] { 1, 2, 3 });
            Assert.Equal(new byte[] { 1, 2, 3 }, Take(serverGot));
            Assert.Equal(new byte[] { 3, 2, 1 }, Take(clientGot));

            client.Active = false;
            Assert.False(Take(clientEvents));
            Assert.Equal("client disconnected", Take(events));
            Assert.Empty(server.ConnectedClients);
            client.Dispose();

            // stopping the listener is a normal shutdown, not an error
            server.Active = false;
            Assert.Equal("server down", Take(events));
            Assert.Empty(errors);
        }
    }
}
