// Stands in for the PD unit on its Bluetooth classic (SPP) link: a TCP server on 127.0.0.1 speaking the unit's
// frames (PDUnit.Communication.Frame). It answers:
//   Start (payload: action byte, channel byte, gain Int16, UHF band byte, sync byte) -> Confirmation, then DataFlow
//     frames 10 times a second: OnlineDataHeader, then per channel an OnlineChannelDataHeader and
//     ZonesPerCycle x CyclesInPacket Single amplitudes computed from the measurement file (AR7: four channels, each
//     header's first reserve bytes holding the channel's arrival delay in 0.5 us ticks);
//   Stop -> Confirmation, data stops;  Console "VER ?;" -> "VER <versions, comma-separated>;", "BTRST;" -> "BTRST", others echoed;
//   File [type byte][offset Int32][total Int32][data] -> Confirmation;
//   FileCrc [type byte][crc32 UInt32][total Int32] -> Confirmation when the image received has that length and CRC
//     (the image then counts as installed), else Error.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PDUnit.Communication;

namespace PDUnitDevice
{
    public class PDUnitDeviceServer : IDisposable
    {
        public const int Zones = 100;
        public const int CyclesPerPacket = 5;
        public const int FramesPerSecond = 10;

        private readonly TcpListener _listener;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly object _writeLock = new object();
        private NetworkStream _stream;
        private volatile bool _streaming;
        private readonly Dictionary<byte, MemoryStream> _files = new Dictionary<byte, MemoryStream>();

        public PDUnitDeviceServer(MeasurementFile measurement, int port = 0)
        {
            Measurement = measurement;
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public MeasurementFile Measurement { get; set; }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>Settings of the last start command.</summary>
        public byte Action { get; private set; }
        public byte Channel { get; private set; }
        public short Gain { get; private set; }
        public byte Band { get; private set; }
        public byte Sync { get; private set; }
        public int StartCount { get; private set; }
        public bool IsStreaming => _streaming;
        public int Connections { get; private set; }

        /// <summary>Images installed through File/FileCrc, by type.</summary>
        public ConcurrentDictionary<byte, byte[]> Installed { get; } = new ConcurrentDictionary<byte, byte[]>();

        public event Action<string> Log;

        public void Start()
        {
            _listener.Start();
            Task.Run(AcceptLoop);
            Task.Run(DataLoop);
        }

        private async Task AcceptLoop()
        {
            while (!_stop.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch { return; }
                Connections++;
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                lock (_writeLock) _stream = stream;
                var frames = new FrameProcessor();
                var buffer = new byte[65536];
                try
                {
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        var chunk = new byte[n];
                        Buffer.BlockCopy(buffer, 0, chunk, 0, n);
                        foreach (var f in frames.Parse(chunk))
                            Handle(stream, f);
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
                lock (_writeLock)
                    if (_stream == stream)
                    {
                        _stream = null;
                        _streaming = false;
                    }
            }
        }

        private void Handle(NetworkStream stream, Frame f)
        {
            switch (f.Command)
            {
                case StackCommand.Start:
                    if (f.Payload.Length >= 6)
                    {
                        Action = f.Payload[0];
                        Channel = f.Payload[1];
                        Gain = BitConverter.ToInt16(f.Payload, 2);
                        Band = f.Payload[4];
                        Sync = f.Payload[5];
                    }
                    StartCount++;
                    Log?.Invoke($"start action={Action} channel={Channel} gain={Gain} band={Band} sync={Sync}");
                    Send(stream, Frame.GetCommand(StackCommand.Confirmation));
                    lock (_writeLock)
                    {
                        _stream = stream;
                        _streaming = true;
                    }
                    break;
                case StackCommand.Stop:
                    // A stop from a link that has since been replaced does not stop the new one.
                    lock (_writeLock)
                        if (_stream == stream)
                            _streaming = false;
                    Log?.Invoke("stop");
                    Send(stream, Frame.GetCommand(StackCommand.Confirmation));
                    break;
                case StackCommand.Console:
                    var text = Encoding.ASCII.GetString(f.Payload);
                    Log?.Invoke("console " + text);
                    var reply = text.StartsWith("VER ?") ? $"VER {Measurement.Version.Replace('/', ',')};" : text.TrimEnd(';');
                    Send(stream, Frame.Wrap(Encoding.ASCII.GetBytes(reply), StackCommand.Console));
                    break;
                case StackCommand.File:
                    using (var r = new BinaryReader(new MemoryStream(f.Payload)))
                    {
                        var type = r.ReadByte();
                        var offset = r.ReadInt32();
                        r.ReadInt32();
                        if (!_files.TryGetValue(type, out var image) || offset == 0)
                            _files[type] = image = new MemoryStream();
                        image.Position = offset;
                        image.Write(f.Payload, 9, f.Payload.Length - 9);
                    }
                    Send(stream, Frame.GetCommand(StackCommand.Confirmation));
                    break;
                case StackCommand.FileCrc:
                    {
                        var type = f.Payload[0];
                        var crc = BitConverter.ToUInt32(f.Payload, 1);
                        var total = BitConverter.ToInt32(f.Payload, 5);
                        var ok = _files.TryGetValue(type, out var image) && image.Length == total && Crc32(image.ToArray()) == crc;
                        if (ok) Installed[type] = image.ToArray();
                        Log?.Invoke($"file {type}: {(ok ? "installed" : "bad crc")}");
                        Send(stream, Frame.GetCommand(ok ? StackCommand.Confirmation : StackCommand.Error));
                    }
                    break;
                case StackCommand.Ping:
                    Send(stream, Frame.GetCommand(StackCommand.Ping));
                    break;
            }
        }

        private void Send(NetworkStream stream, byte[] data)
        {
            lock (_writeLock)
                stream.Write(data, 0, data.Length);
        }

        private async Task DataLoop()
        {
            while (!_stop.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(1000 / FramesPerSecond, _stop.Token);
                    if (!_streaming) continue;
                    NetworkStream stream;
                    lock (_writeLock) stream = _stream;
                    if (stream != null)
                        Send(stream, Frame.Wrap(CreateData(), StackCommand.DataFlow));
                }
                catch (OperationCanceledException) { return; }
                catch (Exception ex) { Log?.Invoke("data: " + ex.Message); }
            }
        }

        private byte _frame;

        /// <summary>
        /// One DataFlow payload of the current measurement.
        /// </summary>
        public byte[] CreateData()
        {
            var ar7 = string.Equals(Measurement.Device, "AR7", StringComparison.OrdinalIgnoreCase);
            var channels = ar7 ? 4 : 1;
            var ms = new MemoryStream();
            Write(ms, new OnlineDataHeader
            {
                Frequency = Measurement.Frequency,
                FramesPerSecond = FramesPerSecond,
                FrameNumber = _frame++,
                ZonesPerCycle = Zones,
                CyclesInPacket = CyclesPerPacket,
                ChannelCount = (ushort)channels,
                Reserve = new byte[16],
            });
            for (var c = 0; c < channels; c++)
            {
                var attenuation = ar7 ? 1 / (1 + 10 * Measurement.DistanceTo(c)) : 1;
                var reserve = new byte[16];
                if (ar7)
                {
                    var nearest = double.MaxValue;
                    for (var i = 0; i < 4; i++) nearest = Math.Min(nearest, Measurement.DistanceTo(i));
                    BitConverter.GetBytes((float)((Measurement.DistanceTo(c) - nearest) / (0.0000005 * 343.3))).CopyTo(reserve, 0);
                }
                var amps = new float[Zones * CyclesPerPacket];
                var max = 0f;
                var min = 0f;
                foreach (var p in Measurement.Pulses)
                {
                    var zone = (int)(((p.Phase % 360) + 360) % 360 / 360f * Zones);
                    var a = (float)(p.Amplitude * attenuation);
                    for (var cycle = 0; cycle < CyclesPerPacket; cycle++)
                        amps[cycle * Zones + zone] = a;
                    max = Math.Max(max, a);
                    min = Math.Min(min, a);
                }
                Write(ms, new OnlineChannelDataHeader
                {
                    Number = (ushort)(ar7 ? c : Channel),
                    Min = min,
                    Max = max,
                    DataType = Action,
                    PulsesPerSecond = (ushort)(Measurement.Pulses.Count * CyclesPerPacket * FramesPerSecond),
                    Reserve = reserve,
                });
                var bytes = new byte[amps.Length * 4];
                Buffer.BlockCopy(amps, 0, bytes, 0, bytes.Length);
                ms.Write(bytes, 0, bytes.Length);
            }
            return ms.ToArray();
        }

        private static void Write<T>(Stream s, T value) where T : struct
        {
            var size = Marshal.SizeOf<T>();
            var bytes = new byte[size];
            var ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(value, ptr, false);
                Marshal.Copy(ptr, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            s.Write(bytes, 0, size);
        }

        public static uint Crc32(byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return ~crc;
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Stop();
            lock (_writeLock) _stream?.Dispose();
        }
    }
}
