// Stands in for NModbus4's Modbus.IO.TcpClientAdapter (with the fork's WriteDelay).
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Modbus.IO
{
    public class TcpClientAdapter : IStreamResource
    {
        private readonly TcpClient _client;

        public TcpClientAdapter(TcpClient client)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
        }

        public int InfiniteTimeout => Timeout.Infinite;
        public int ReadTimeout { get; set; } = Timeout.Infinite;
        public int WriteTimeout { get; set; } = Timeout.Infinite;
        public int? FrameLimit => null;

        /// <summary>Milliseconds to wait after each write before the answer is read (slow devices).</summary>
        public int WriteDelay { get; set; }

        public void DiscardInBuffer()
        {
            var socket = _client.Client;
            if (socket == null || !_client.Connected) return;
            var junk = new byte[256];
            while (socket.Available > 0)
                socket.Receive(junk, Math.Min(junk.Length, socket.Available), SocketFlags.None);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            var socket = _client.Client;
            if (socket == null || !_client.Connected) throw new IOException("Not connected.");
            int wait = ReadTimeout < 0 ? -1 : ReadTimeout * 1000;
            if (!socket.Poll(wait, SelectMode.SelectRead)) throw new TimeoutException();
            int n = socket.Receive(buffer, offset, count, SocketFlags.None);
            if (n == 0) throw new IOException("Connection closed by the remote side.");
            return n;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            var socket = _client.Client;
            if (socket == null || !_client.Connected) throw new IOException("Not connected.");
            socket.SendTimeout = WriteTimeout < 0 ? 0 : WriteTimeout;
            socket.Send(buffer, offset, count, SocketFlags.None);
            if (WriteDelay > 0) Thread.Sleep(WriteDelay);
        }

        public void Dispose() => _client.Dispose();
    }
}
