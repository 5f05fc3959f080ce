// Stands in for NModbus4's Modbus.IO.UdpClientAdapter: one datagram per frame.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Modbus.IO
{
    public class UdpClientAdapter : IStreamResource
    {
        private readonly UdpClient _client;
        private byte[] _datagram = new byte[0];
        private int _position;

        public UdpClientAdapter(UdpClient client)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
        }

        public int InfiniteTimeout => Timeout.Infinite;
        public int ReadTimeout { get; set; } = Timeout.Infinite;
        public int WriteTimeout { get; set; } = Timeout.Infinite;
        public int? FrameLimit => null;

        public void DiscardInBuffer()
        {
            _datagram = new byte[0];
            _position = 0;
            while (_client.Available > 0)
            {
                IPEndPoint remote = null;
                _client.Receive(ref remote);
            }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            if (_position >= _datagram.Length)
            {
                int wait = ReadTimeout < 0 ? -1 : ReadTimeout * 1000;
                if (!_client.Client.Poll(wait, SelectMode.SelectRead)) throw new TimeoutException();
                IPEndPoint remote = null;
                _datagram = _client.Receive(ref remote);
                _position = 0;
            }
            int n = Math.Min(count, _datagram.Length - _position);
            Buffer.BlockCopy(_datagram, _position, buffer, offset, n);
            _position += n;
            return n;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            var data = new byte[count];
            Buffer.BlockCopy(buffer, offset, data, 0, count);
            _client.Send(data, count);
        }

        public void Dispose() => _client.Dispose();
    }
}
