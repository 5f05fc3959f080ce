// The GATT device stand-in's server: TCP on 127.0.0.1, one connection per GATT client (stubs/Android's
// BluetoothGatt), lines of text:
//   CONNECT <address> | SERVICES | READ <s> <c> | WRITE <s> <c> <hex> | NOTIFY <s> <c> 1|0
//   answers: OK | ERR <text> | SERVICE <s> <c>,<c>... END | VALUE <hex>; notifications: CHANGED <s> <c> <hex>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace GattDevices
{
    public sealed class GattDeviceServer : IDisposable
    {
        readonly TcpListener _listener;
        readonly List<GattDevice> _devices = new List<GattDevice>();
        readonly List<TcpClient> _clients = new List<TcpClient>();

        /// <summary>Listens on 127.0.0.1 at the port (0: a free one, see Port).</summary>
        public GattDeviceServer(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        public int Port { get; }

        /// <summary>Where each request is written, with the device's address (none: not written).</summary>
        public TextWriter Log { get; set; }

        public GattDeviceServer Add(GattDevice device)
        {
            lock (_devices)
                _devices.Add(device);
            return this;
        }

        public GattDevice Find(string address)
        {
            address = GattDevice.NormalizeAddress(address);
            lock (_devices)
                return _devices.FirstOrDefault(d => d.Address == address);
        }

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                lock (_clients)
                    _clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            GattDevice device = null;
            var enabled = new HashSet<string>();
            try
            {
                using (client)
                using (var stream = client.GetStream())
                using (var reader = new StreamReader(stream))
                using (var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" })
                {
                    void Send(string line) { lock (writer) writer.WriteLine(line); }
                    var notifications = new List<string>();
                    void Notify(string s, string c, byte[] v)
                    {
                        lock (enabled)
                            if (enabled.Contains(s + " " + c))
                                notifications.Add($"CHANGED {s} {c} {Convert.ToHexString(v)}");
                    }
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var p = line.Trim().Split(' ');
                        Log?.WriteLine($"{device?.Address ?? "-"} {line}");
                        if (p[0] == "CONNECT")
                        {
                            device = p.Length > 1 ? Find(p[1]) : null;
                            Send(device != null ? "OK" : "ERR no device " + (p.Length > 1 ? p[1] : ""));
                            continue;
                        }
                        if (device == null)
                        {
                            Send("ERR not connected");
                            continue;
                        }
                        switch (p[0])
                        {
                            case "SERVICES":
                                foreach (var s in device.AllServices)
                                    Send($"SERVICE {s.Key} {string.Join(",", s.Value)}");
                                Send("END");
                                break;
                            case "READ" when p.Length >= 3 && device.Has(p[1], p[2]):
                                var value = device.Read(p[1], p[2]);
                                Send(value != null ? "VALUE " + Convert.ToHexString(value) : "ERR read refused");
                                break;
                            case "WRITE" when p.Length >= 3 && device.Has(p[1], p[2]):
                                notifications.Clear();
                                var ok = device.Write(p[1], p[2], p.Length > 3 ? Convert.FromHexString(p[3]) : Array.Empty<byte>(), Notify);
                                Send(ok ? "OK" : "ERR write refused");
                                foreach (var n in notifications)
                                    Send(n);
                                break;
                            case "NOTIFY" when p.Length >= 4 && device.Has(p[1], p[2]):
                                lock (enabled)
                                    if (p[3] == "1") enabled.Add(p[1] + " " + p[2]); else enabled.Remove(p[1] + " " + p[2]);
                                Send("OK");
                                break;
                            default:
                                Send("ERR unknown " + line);
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                lock (_clients)
                    _clients.Remove(client);
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            lock (_clients)
                foreach (var c in _clients.ToArray())
                    c.Dispose();
        }
    }
}
