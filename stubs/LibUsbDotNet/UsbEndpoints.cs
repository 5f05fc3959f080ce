// Stands in for LibUsbDotNet.UsbEndpointBase, UsbEndpointReader and UsbEndpointWriter: bulk transfers
// through the device, and the reader's DataReceived event fed by a background read loop.
using System;
using System.Threading;
using LibUsbDotNet.Main;

namespace LibUsbDotNet
{
    public abstract class UsbEndpointBase : IDisposable
    {
        internal UsbEndpointBase(UsbDevice device, byte epNum)
        {
            Device = device;
            EpNum = epNum;
        }

        public UsbDevice Device { get; }
        public byte EpNum { get; }
        public bool IsDisposed { get; private set; }

        public virtual ErrorCode Transfer(byte[] buffer, int offset, int length, int timeout, out int transferLength)
        {
            transferLength = 0;
            if (IsDisposed) return ErrorCode.ObjectDisposed;
            if (!Device.IsOpen) return ErrorCode.DeviceNotOpen;
            // Like the USB library, a failed transfer is an error code, never an exception.
            try
            {
                return Device.Transfer(EpNum, buffer, offset, length, timeout, out transferLength);
            }
            catch (ObjectDisposedException)
            {
                return ErrorCode.ObjectDisposed;
            }
            catch (Exception)
            {
                return ErrorCode.IoCancelled;
            }
        }

        public virtual void Dispose() => IsDisposed = true;
    }

    public class UsbEndpointWriter : UsbEndpointBase
    {
        internal UsbEndpointWriter(UsbDevice device, byte epNum) : base(device, epNum) { }

        public ErrorCode Write(byte[] buffer, int offset, int count, int timeout, out int transferLength)
            => Transfer(buffer, offset, count, timeout, out transferLength);
    }

    public class UsbEndpointReader : UsbEndpointBase
    {
        private Thread _loop;
        private volatile bool _dataReceivedEnabled;

        internal UsbEndpointReader(UsbDevice device, byte epNum, int readBufferSize) : base(device, epNum)
        {
            ReadBufferSize = readBufferSize;
        }

        public int ReadBufferSize { get; }

        public event EventHandler<EndpointDataEventArgs> DataReceived;

        public ErrorCode Read(byte[] buffer, int offset, int count, int timeout, out int transferLength)
            => Transfer(buffer, offset, count, timeout, out transferLength);

        /// <summary>Drops whatever the device has waiting on this endpoint.</summary>
        public ErrorCode ReadFlush()
        {
            var buffer = new byte[Math.Max(ReadBufferSize, 64)];
            while (Transfer(buffer, 0, buffer.Length, 10, out int count) == ErrorCode.None && count > 0) { }
            return ErrorCode.None;
        }

        /// <summary>While true, a background loop reads the endpoint and raises DataReceived.</summary>
        public bool DataReceivedEnabled
        {
            get => _dataReceivedEnabled;
            set
            {
                _dataReceivedEnabled = value;
                if (value && _loop == null)
                {
                    _loop = new Thread(ReadLoop) { IsBackground = true };
                    _loop.Start();
                }
            }
        }

        private void ReadLoop()
        {
            var buffer = new byte[Math.Max(ReadBufferSize, 64)];
            while (_dataReceivedEnabled && !IsDisposed)
            {
                var error = Transfer(buffer, 0, buffer.Length, 100, out int count);
                if (count > 0)
                {
                    var data = new byte[count];
                    Buffer.BlockCopy(buffer, 0, data, 0, count);
                    DataReceived?.Invoke(this, new EndpointDataEventArgs(data, count));
                }
                else if (error != ErrorCode.None && error != ErrorCode.IoTimedOut)
                    Thread.Sleep(10);
            }
            _loop = null;
        }

        public override void Dispose()
        {
            _dataReceivedEnabled = false;
            base.Dispose();
        }
    }
}
