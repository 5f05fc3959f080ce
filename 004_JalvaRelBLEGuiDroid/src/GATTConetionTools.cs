// The maker's own Plugin.Firmware.Android (served nowhere): GATTConetionTools, the awaitable GATT client of the
// device controls. Android's BluetoothGatt answers through its callback; each operation here starts one request
// and waits for its callback within the given time, one request at a time. Notifications feed the block readers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Bluetooth;
using Java.Util;

namespace Plugin.Firmware.Android
{
    public class GATTConetionTools : BluetoothGattCallback
    {
        static readonly UUID ClientConfiguration = UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");

        readonly SemaphoreSlim _gate = new SemaphoreSlim(1, 1);
        readonly List<BlockReader> _blocks = new List<BlockReader>();
        TaskCompletionSource<bool> _connect, _disconnect, _services, _write, _descriptor;
        TaskCompletionSource<int> _mtu;
        TaskCompletionSource<byte[]> _read;
        int _currentMtu = 23;

        public BluetoothGatt Gatt { get; private set; }

        public bool IsGattConnected { get; private set; }

        public bool IsServicesDiscovered { get; private set; }

        static TaskCompletionSource<T> NewWait<T>() => new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);

        static async Task<T> Within<T>(Task<T> task, TimeSpan timeout, T failed)
        {
            await Task.WhenAny(task, Task.Delay(timeout));
            return task.IsCompletedSuccessfully ? task.Result : failed;
        }

        /// <summary>Starts one request (after the one before has ended) and waits for its callback.</summary>
        async Task<T> Request<T>(Action<TaskCompletionSource<T>> expect, Func<bool> start, TimeSpan timeout, T failed)
        {
            if (!await _gate.WaitAsync(timeout))
                return failed;
            try
            {
                var wait = NewWait<T>();
                expect(wait);
                if (Gatt == null || !IsGattConnected || !start())
                    return failed;
                return await Within(wait.Task, timeout, failed);
            }
            finally
            {
                _gate.Release();
            }
        }

        public async Task<bool> ConnectGattAsync(BluetoothDevice device, TimeSpan timeout, bool autoConnect)
        {
            if (IsGattConnected)
                return true;
            Deinit();
            var wait = _connect = NewWait<bool>();
            Gatt = device.ConnectGatt(global::Android.App.Application.Context, autoConnect, this);
            return await Within(wait.Task, timeout, false) && IsGattConnected;
        }

        public async Task<bool> DisconnectGattAsync(TimeSpan timeout)
        {
            if (Gatt == null || !IsGattConnected)
                return true;
            var wait = _disconnect = NewWait<bool>();
            Gatt.Disconnect();
            return await Within(wait.Task, timeout, false);
        }

        /// <summary>Asks for the MTU and gives the one agreed (the last one known when the request fails).</summary>
        public async Task<int> ChangeMtuAsync(TimeSpan timeout, int mtu)
        {
            var agreed = await Request<int>(w => _mtu = w, () => Gatt.RequestMtu(mtu), timeout, 0);
            if (agreed > 0)
                _currentMtu = agreed;
            return _currentMtu;
        }

        public async Task<bool> DiscoverServicesAsync(TimeSpan timeout)
        {
            IsServicesDiscovered = await Request<bool>(w => _services = w, () => Gatt.DiscoverServices(), timeout, false);
            return IsServicesDiscovered;
        }

        /// <summary>The characteristic's value; null when the read fails (with retry, after a second try).</summary>
        public async Task<byte[]> Read(BluetoothGattCharacteristic characteristic, TimeSpan timeout, bool retry)
        {
            for (var attempt = 0; ; attempt++)
            {
                var value = await Request<byte[]>(w => _read = w, () => Gatt.ReadCharacteristic(characteristic), timeout, null);
                if (value != null || !retry || attempt > 0)
                    return value;
            }
        }

        /// <summary>Writes the value with (wResp) or without a response from the device; true when it was taken.</summary>
        public Task<bool> Write(byte[] data, BluetoothGattCharacteristic characteristic, TimeSpan timeout, bool wResp)
        {
            return Request<bool>(w => _write = w, () =>
            {
                characteristic.WriteType = wResp ? GattWriteType.Default : GattWriteType.NoResponse;
                characteristic.SetValue(data);
                return Gatt.WriteCharacteristic(characteristic);
            }, timeout, false);
        }

        /// <summary>Turns the characteristic's notifications on or off, and with writeDescriptor tells the device so
        /// through its client configuration descriptor.</summary>
        public async Task<bool> SubscribeAsync(BluetoothGattCharacteristic characteristic, bool enable, TimeSpan timeout, bool writeDescriptor)
        {
            if (Gatt == null || !Gatt.SetCharacteristicNotification(characteristic, enable))
                return false;
            var descriptor = characteristic.GetDescriptor(ClientConfiguration);
            if (!writeDescriptor || descriptor == null)
                return true;
            return await Request<bool>(w => _descriptor = w, () =>
            {
                descriptor.SetValue((enable ? BluetoothGattDescriptor.EnableNotificationValue : BluetoothGattDescriptor.DisableNotificationValue).ToArray());
                return Gatt.WriteDescriptor(descriptor);
            }, timeout, false);
        }

        /// <summary>Collects the characteristic's notifications from now on until size bytes have come; null when the
        /// time runs out, the token is aborted or the link drops first.</summary>
        public async Task<byte[]> ReadBlockWithNotificationAsync(UUID characteristic, TimeSpan timeout, OperationToken token, int size)
        {
            var block = new BlockReader(characteristic, size);
            lock (_blocks)
                _blocks.Add(block);
            try
            {
                var end = DateTime.UtcNow + timeout;
                while (!block.Done.Task.IsCompleted)
                {
                    if (token?.IsAborted == true || DateTime.UtcNow >= end)
                        return null;
                    await Task.WhenAny(block.Done.Task, Task.Delay(100));
                }
                return block.Done.Task.Result;
            }
            finally
            {
                lock (_blocks)
                    _blocks.Remove(block);
            }
        }

        /// <summary>Closes the link; pending requests fail.</summary>
        public void Deinit()
        {
            var gatt = Gatt;
            Gatt = null;
            Dropped();
            gatt?.Close();
        }

        void Dropped()
        {
            IsGattConnected = false;
            IsServicesDiscovered = false;
            _connect?.TrySetResult(false);
            _disconnect?.TrySetResult(true);
            _services?.TrySetResult(false);
            _write?.TrySetResult(false);
            _descriptor?.TrySetResult(false);
            _mtu?.TrySetResult(0);
            _read?.TrySetResult(null);
            lock (_blocks)
                foreach (var block in _blocks)
                    block.Done.TrySetResult(null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Deinit();
            base.Dispose(disposing);
        }

        public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
            // The link may come up before ConnectGatt has returned it; other links' news is old.
            if (gatt != Gatt && !(Gatt == null && newState == ProfileState.Connected))
                return;
            if (status == GattStatus.Success && newState == ProfileState.Connected)
            {
                IsGattConnected = true;
                _connect?.TrySetResult(true);
            }
            else if (newState == ProfileState.Disconnected)
                Dropped();
        }

        public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status) => _services?.TrySetResult(status == GattStatus.Success);

        public override void OnMtuChanged(BluetoothGatt gatt, int mtu, GattStatus status) => _mtu?.TrySetResult(status == GattStatus.Success ? mtu : 0);

        public override void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) =>
            _read?.TrySetResult(status == GattStatus.Success ? characteristic.GetValue() ?? Array.Empty<byte>() : null);

        public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) => _write?.TrySetResult(status == GattStatus.Success);

        public override void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status) => _descriptor?.TrySetResult(status == GattStatus.Success);

        public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
            var value = characteristic.GetValue();
            if (value == null)
                return;
            lock (_blocks)
                foreach (var block in _blocks.Where(b => b.Characteristic.Equals(characteristic.Uuid)))
                    block.Add(value);
        }

        sealed class BlockReader
        {
            readonly byte[] _data;
            int _count;

            public BlockReader(UUID characteristic, int size)
            {
                Characteristic = characteristic;
                _data = new byte[Math.Max(size, 0)];
                if (_data.Length == 0)
                    Done.TrySetResult(_data);
            }

            public UUID Characteristic { get; }

            public TaskCompletionSource<byte[]> Done { get; } = NewWait<byte[]>();

            public void Add(byte[] value)
            {
                var n = Math.Min(value.Length, _data.Length - _count);
                Buffer.BlockCopy(value, 0, _data, _count, n);
                _count += n;
                if (_count == _data.Length)
                    Done.TrySetResult(_data);
            }
        }
    }
}
