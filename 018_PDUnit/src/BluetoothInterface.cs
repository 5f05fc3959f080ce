using System;
using System.Threading.Tasks;
using JalvaRel.BLE.Standard;
using PDUnit.Communication;
using PDUnit.Communication.Auth;
using PDUnit.Communication.TORROZO;
using Xamarin.Forms;

namespace PDUnit
{
    /// <summary>
    /// A communication interface over its own Bluetooth classic link (a new platform connection),
    /// for console commands and file transfers beside the measurement link.
    /// </summary>
    public class BluetoothInterface : ICommunicationInterface
    {
        private readonly IBluetoothConnection _connection;

        public BluetoothInterface()
        {
            _connection = DependencyService.Get<IBluetoothConnection>(DependencyFetchTarget.NewInstance);
            _connection.Read += (s, e) => DataReceived?.Invoke(this, new CommunicationInterfaceEventArgs(e.Data));
            _connection.Error += (s, e) => Error?.Invoke(this, new CommunicationErrorEventArgs(e.Exception));
        }

        public bool NagleNoDelay { get; set; }

        public UserInfo UserInfo { get; set; }

        public bool Connected => _connection.IsActive;

        public event CommunicationInterfaceEventHandler DataReceived;

        public event CommunicationErrorEventHandler Error;

        public Task<bool> Start(BluetoothConnectionArgs args) => _connection.Start(args);

        public Task<bool> StartAttempt(BluetoothConnectionArgs args, CommCancellationToken control, TimeSpan timeout) => _connection.StartAttempt(args, control, timeout);

        public void Write(byte[] data) => Task.Run(() => _connection.WriteAsync(data)).Wait();

        public void Dispose()
        {
            try
            {
                Task.Run(() => _connection.Stop()).Wait();
            }
            catch
            {
            }
            _connection.Dispose();
        }
    }
}
