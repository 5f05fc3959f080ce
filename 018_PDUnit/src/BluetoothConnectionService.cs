using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using JalvaRel.BLE.Standard;
using PDUnit.Communication;
using Xamarin.Forms;
using Frame = PDUnit.Communication.Frame;

namespace PDUnit
{
    /// <summary>
    /// The one Bluetooth classic link of the app (the platform's IBluetoothConnection), cut into
    /// frames (see PDUnit.Communication.Frame). Connect reuses an open link to the same address.
    /// </summary>
    public class BluetoothConnectionService : IConnectionService
    {
        private static BluetoothConnectionService _current;

        public static BluetoothConnectionService Current => _current ?? (_current = new BluetoothConnectionService());

        private readonly FrameProcessor _frames = new FrameProcessor();
        private readonly ConcurrentQueue<Frame> _console = new ConcurrentQueue<Frame>();
        private IBluetoothConnection _connection;
        private string _address;

        public event EventHandler Disconnected;
        public event BluetoothErrorEventHandler Error;
        public event FremeReceicedEventHandler FramesReceiced;

        public IBluetoothConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    _connection = DependencyService.Get<IBluetoothConnection>(DependencyFetchTarget.NewInstance);
                    _connection.Read += Connection_Read;
                    _connection.Error += (s, e) => Error?.Invoke(this, e);
                    _connection.Disconnected += (s, e) => Disconnected?.Invoke(this, e);
                }
                return _connection;
            }
        }

        public TimeSpan ConsoleTimeout { get; set; } = TimeSpan.FromSeconds(5);

        private void Connection_Read(object sender, BluetoothReadEventArgs e)
        {
            var frames = _frames.Parse(e.Data);
            if (frames.Count == 0) return;
            foreach (var f in frames)
                if (f.Command == StackCommand.Console)
                    _console.Enqueue(f);
            FramesReceiced?.Invoke(this, new FremeReceicedEventArgs(frames));
        }

        public bool DeviceExists(string deviceAddress) => Connection.DeviceExists(deviceAddress);

        public async Task<bool> Connect(string deviceName)
        {
            if (Connection.IsActive && _address == deviceName)
                return true;
            if (_address != null)
            {
                // A new link gets a new connection object, so nothing of the old link (its read
                // thread ending) touches the new one.
                await _connection.Stop();
                _connection.Dispose();
                _connection = null;
            }
            _address = deviceName;
            return await Connection.Start(BluetoothConnectionArgs.ByAddress(deviceName));
        }

        public async Task<string> Console(string command)
        {
            while (_console.TryDequeue(out _))
            {
            }
            await WriteAsync(Frame.ConsoleCommand(command));
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < ConsoleTimeout)
            {
                if (_console.TryDequeue(out var reply))
                    return Encoding.ASCII.GetString(reply.Payload);
                await Task.Delay(5);
            }
            return null;
        }

        public async Task Stop()
        {
            if (_connection != null)
                await _connection.Stop();
        }

        public Task WriteAsync(byte[] data) => Connection.WriteAsync(data);

        public void Dispose()
        {
            _connection?.Dispose();
            _connection = null;
            _address = null;
        }
    }
}
