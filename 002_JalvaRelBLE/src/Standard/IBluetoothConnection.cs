/*
 * Contract for a Bluetooth link: list devices, start a connection directly or through a
 * cancellable timed attempt, write buffers, update firmware, pair, unpair and stop; incoming data,
 * errors and disconnects arrive as events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PDUnit.Communication;
using PDUnit.Communication.TORROZO;

namespace JalvaRel.BLE.Standard {

    public interface IBluetoothConnection : IDisposable {

        /// <summary>
        /// Yields device entries as string key and value pairs.
        /// </summary>
        IEnumerable<KeyValuePair<string, string>> GetDevices();

        bool IsActive { get; }

        Task WriteAsync(byte[] buffer);
        Task<bool> Start(BluetoothConnectionArgs args);
        Task<bool> StartAttempt(BluetoothConnectionArgs args, CommCancellationToken control, TimeSpan timeout);
        Task<bool> UpdateFirmware(BluetoothConnectionArgs args, byte[] data, byte[] pause);

        bool DeviceExists(string deviceAddress);
        void OnDisconneted();
        Task Stop();

        event BluetoothReadEventHandler Read;
        event BluetoothErrorEventHandler Error;

        event EventHandler Disconnected;

        Task Pair(BluetoothConnectionArgs args);

        Task Unpair(BluetoothConnectionArgs args);

    }
}
