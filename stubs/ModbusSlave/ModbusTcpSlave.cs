// Stands in for a Modbus device on the network: a slave on 127.0.0.1 answering from an in-memory
// register map over TCP and UDP (same port), with Modbus TCP (MBAP) or RTU (CRC16) framing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Modbus.Message;
using Modbus.Utility;

namespace ModbusSlave
{
    public class ModbusTcpSlave : IDisposable
    {
        private readonly TcpListener _listener;
        private UdpClient _udp;
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private volatile bool _stopped;

        /// <param name="port">0 picks a free port (read Port after Start).</param>
        /// <param name="rtu">RTU framing (slave, PDU, CRC) instead of Modbus TCP.</param>
        public ModbusTcpSlave(int port = 0, bool rtu = false)
        {
            Rtu = rtu;
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public bool Rtu { get; }
        /// <summary>Unit answered; 0 answers every unit.</summary>
        public byte UnitId { get; set; }
        public int Port { get; private set; }
        public object SyncRoot { get; } = new object();
        public ushort[] HoldingRegisters { get; } = new ushort[65536];
        public ushort[] InputRegisters { get; } = new ushort[65536];
        public bool[] Coils { get; } = new bool[65536];
        public bool[] DiscreteInputs { get; } = new bool[65536];
        /// <summary>Answers the user string (console) function; echoes the command by default.</summary>
        public Func<string, string> Console { get; set; } = s => s;
        /// <summary>Answers other functions: (function, data after it) gives the data to answer, or null for "illegal function".</summary>
        public Func<byte, byte[], byte[]> CustomFunction { get; set; }
        /// <summary>Requests answered so far.</summary>
        public int RequestCount;

        public ModbusTcpSlave Start()
        {
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            try
            {
                _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, Port));
                new Thread(UdpLoop) { IsBackground = true }.Start();
            }
            catch (SocketException) { _udp = null; }
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            return this;
        }

        private void AcceptLoop()
        {
            while (!_stopped)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch { return; }
                lock (_clients) _clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                var socket = client.Client;
                while (!_stopped)
                {
                    byte[] request = Rtu ? ReadRtu(socket) : ReadMbap(socket);
                    if (request == null) return;
                    byte[] answer = Answer(request);
                    if (answer != null) socket.Send(answer);
                }
            }
            catch { }
            finally
            {
                lock (_clients) _clients.Remove(client);
                client.Dispose();
            }
        }

        private void UdpLoop()
        {
            while (!_stopped)
            {
                try
                {
                    IPEndPoint remote = null;
                    byte[] request = _udp.Receive(ref remote);
                    byte[] answer = Answer(request);
                    if (answer != null) _udp.Send(answer, answer.Length, remote);
                }
                catch (ObjectDisposedException) { return; }
                catch (SocketException) { if (_stopped) return; }
            }
        }

        private static byte[] ReadMbap(Socket socket)
        {
            byte[] header = ReadExactly(socket, 6);
            if (header == null) return null;
            byte[] body = ReadExactly(socket, (header[4] << 8) | header[5]);
            if (body == null) return null;
            var all = new byte[6 + body.Length];
            Buffer.BlockCopy(header, 0, all, 0, 6);
            Buffer.BlockCopy(body, 0, all, 6, body.Length);
            return all;
        }

        /// <summary>An RTU frame ends with the line's silence (20 ms here).</summary>
        private static byte[] ReadRtu(Socket socket)
        {
            var data = new MemoryStream();
            var buffer = new byte[4096];
            int n = socket.Receive(buffer);
            if (n == 0) return null;
            data.Write(buffer, 0, n);
            while (socket.Poll(20000, SelectMode.SelectRead))
            {
                n = socket.Receive(buffer);
                if (n == 0) break;
                data.Write(buffer, 0, n);
            }
            return data.ToArray();
        }

        private static byte[] ReadExactly(Socket socket, int count)
        {
            var buffer = new byte[count];
            int done = 0;
            while (done < count)
            {
                int n = socket.Receive(buffer, done, count - done, SocketFlags.None);
                if (n == 0) return null;
                done += n;
            }
            return buffer;
        }

        /// <summary>Takes one framed request and gives the framed answer, or null for none.</summary>
        private byte[] Answer(byte[] request)
        {
            byte[] frame;
            if (Rtu)
            {
                if (request.Length < 4) return null;
                byte[] crc = ModbusUtility.CalculateCrc(request, 0, request.Length - 2);
                if (crc[0] != request[request.Length - 2] || crc[1] != request[request.Length - 1]) return null;
                frame = new byte[request.Length - 2];
            }
            else
            {
                if (request.Length < 8) return null;
                frame = new byte[request.Length - 6];
            }
            Buffer.BlockCopy(request, Rtu ? 0 : 6, frame, 0, frame.Length);
            if (UnitId != 0 && frame[0] != UnitId) return null;

            byte[] pdu = Process(frame[1], Slice(frame, 2, frame.Length - 2));
            Interlocked.Increment(ref RequestCount);
            var answer = new byte[pdu.Length + 1];
            answer[0] = frame[0];
            Buffer.BlockCopy(pdu, 0, answer, 1, pdu.Length);
            if (Rtu)
            {
                byte[] crc = ModbusUtility.CalculateCrc(answer);
                return Concat(answer, crc);
            }
            var header = new byte[] { request[0], request[1], 0, 0, (byte)(answer.Length >> 8), (byte)answer.Length };
            return Concat(header, answer);
        }

        /// <summary>Gives the answer PDU (function code first) for a request function and its data.</summary>
        private byte[] Process(byte function, byte[] data)
        {
            try
            {
                lock (SyncRoot)
                {
                    switch (function)
                    {
                        case 1:
                        case 2:
                            {
                                int start = Word(data, 0), count = Word(data, 2);
                                if (start + count > 65536) return Error(function, 2);
                                bool[] source = function == 1 ? Coils : DiscreteInputs;
                                var answer = new byte[2 + (count + 7) / 8];
                                answer[0] = function;
                                answer[1] = (byte)((count + 7) / 8);
                                for (int i = 0; i < count; i++)
                                    if (source[start + i]) answer[2 + i / 8] |= (byte)(1 << (i % 8));
                                return answer;
                            }
                        case 3:
                        case 4:
                            {
                                int start = Word(data, 0), count = Word(data, 2);
                                if (count > 125 || start + count > 65536) return Error(function, 2);
                                ushort[] source = function == 3 ? HoldingRegisters : InputRegisters;
                                var answer = new byte[2 + count * 2];
                                answer[0] = function;
                                answer[1] = (byte)(count * 2);
                                for (int i = 0; i < count; i++)
                                {
                                    answer[2 + i * 2] = (byte)(source[start + i] >> 8);
                                    answer[3 + i * 2] = (byte)source[start + i];
                                }
                                return answer;
                            }
                        case 6:
                            HoldingRegisters[Word(data, 0)] = (ushort)Word(data, 2);
                            return Concat(new[] { function }, Slice(data, 0, 4));
                        case 16:
                            {
                                int start = Word(data, 0), count = Word(data, 2);
                                if (start + count > 65536 || data.Length < 5 + count * 2) return Error(function, 2);
                                for (int i = 0; i < count; i++)
                                    HoldingRegisters[start + i] = (ushort)Word(data, 5 + i * 2);
                                return Concat(new[] { function }, Slice(data, 0, 4));
                            }
                        case UserStrFunctionData.UserStrFunction:
                            {
                                string text = Encoding.ASCII.GetString(data, 2, Word(data, 0));
                                byte[] reply = Encoding.ASCII.GetBytes(Console?.Invoke(text) ?? "");
                                return Concat(new byte[] { function, (byte)(reply.Length >> 8), (byte)reply.Length }, reply);
                            }
                        default:
                            byte[] custom = CustomFunction?.Invoke(function, data);
                            return custom == null ? Error(function, 1) : Concat(new[] { function }, custom);
                    }
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException)
            {
                return Error(function, 3);
            }
        }

        private static byte[] Error(byte function, byte code) => new[] { (byte)(function | 0x80), code };
        private static int Word(byte[] data, int offset) => (data[offset] << 8) | data[offset + 1];

        private static byte[] Slice(byte[] data, int offset, int count)
        {
            var result = new byte[count];
            Buffer.BlockCopy(data, offset, result, 0, count);
            return result;
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            var result = new byte[a.Length + b.Length];
            Buffer.BlockCopy(a, 0, result, 0, a.Length);
            Buffer.BlockCopy(b, 0, result, a.Length, b.Length);
            return result;
        }

        public void Dispose()
        {
            _stopped = true;
            _listener.Stop();
            _udp?.Dispose();
            lock (_clients)
                foreach (var client in _clients) client.Dispose();
        }
    }
}
