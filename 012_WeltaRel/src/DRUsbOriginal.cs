using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using LibUsbDotNet;
using LibUsbDotNet.Info;
using LibUsbDotNet.Main;

namespace WeltaRel
{
    public class DRUsbOriginal :  IDRUsb
    {
        private const int BUF_SIZE = 131072;

        public UsbDevice DRUsbDevice;

        // device endpoints
        private UsbEndpointReader reader;
        private UsbEndpointWriter writer;

        private static UsbDeviceFinder UsbFinder = new UsbDeviceFinder(1089, 20937);
        private static object staticInitLock = new object();
        private static readonly object staticReadLock = new object();

        private Thread _readThread;
        private byte[] _sendBuffer;

        public bool ResetEnabled { get; set; } = true;

        private bool _isDisposed = false;

        private readonly object _readLock = new object();
        private object _sendLock = new object();
        private int maxReadSize = -1;
        private int maxWtiteSize = -1;

        private byte[] readBuffer = new byte[BUF_SIZE];
        private byte[] outputBuffer = new byte[BUF_SIZE];
        private int _requested = 0;
        private int outputBufferPosition = 0;
        private int outputBufferReadPosition = 0;
        public DRUsbOriginal(UsbDevice device, bool fixedUsbReceive = true)
        {
            FixedUsbReceive = fixedUsbReceive;
            Init(device);
        }
        public bool IsDisposed => _isDisposed;

        public static bool DeviceExists()
        {
            try
            {
                var usbDevice = UsbDevice.OpenUsbDevice(UsbFinder);
                var exists = usbDevice != null;
                usbDevice?.Close();
                return exists;
            }
            catch
            {
            }

            return false;
        }

        public void RestartDevice()
        {
            try
            {
                var usbDevice = DRUsbDevice as IUsbDevice;
                usbDevice?.ResetDevice();
            }
            catch
            {
                // ignored
            }
        }
        public UsbDevice Device => DRUsbDevice;

        public bool FixedUsbReceive { get; private set; }
#if !DEBUG
        [DebuggerHidden]
#endif
        private void Init(UsbDevice device)
        {
            lock (staticInitLock)
            {
                ClearReceiveStream();
                DRUsbDevice = device;
                if (DRUsbDevice == null) throw new UsbOpenException();


                foreach (UsbConfigInfo configInfo in DRUsbDevice.Configs)
                foreach (UsbInterfaceInfo interfaceInfo in configInfo.InterfaceInfoList)
                foreach (UsbEndpointInfo endpoint in interfaceInfo.EndpointInfoList)
                {
                    if (endpoint.Descriptor.EndpointID == (byte)ReadEndpointID.Ep01)
                        maxReadSize = endpoint.Descriptor.MaxPacketSize;

                    if (endpoint.Descriptor.EndpointID == (byte)WriteEndpointID.Ep02)
                        maxWtiteSize = endpoint.Descriptor.MaxPacketSize;
                }

                var wholeUsbDevice = DRUsbDevice as IUsbDevice;
                if (wholeUsbDevice != null)
                {
                    wholeUsbDevice.SetConfiguration(1);
                    if (!wholeUsbDevice.ClaimInterface(0))
                    {
                        Task.Factory.StartNew(Dispose);
                        throw new UsbOpenException();
                    }
                }

                if (maxReadSize <= 64) FrameLimit = 16383;

                reader = DRUsbDevice.OpenEndpointReader(ReadEndpointID.Ep01, maxReadSize);

                writer = DRUsbDevice.OpenEndpointWriter(WriteEndpointID.Ep02);
                _readThread = new Thread(Loop)
                {
                    IsBackground = true,
                    Priority = ThreadPriority.BelowNormal
                };
                _readThread.Start();
            }
        }

        public int? FrameLimit { get; private set; } = null;

        private void Loop()
        {
            try
            {
                lock (staticReadLock)
                {
                    const int timeOut = 1000;

                    while (!_isDisposed)
                        try
                        {
                            ErrorCode error = ErrorCode.None;
                            var haveSendFrame = false;
                            byte[] data = null;

                            if (_sendBuffer != null)
                            {
                                lock (_sendLock)
                                {
                                    try
                                    {
                                        data = new byte[_sendBuffer.Length];
                                        _sendBuffer.CopyTo(data, 0);

                                    }
                                    finally
                                    {
                                        _sendBuffer = null;
                                    }
                                }

                            }

                            if (data != null)
                            {
                                if (FixedUsbReceive) reader.ReadFlush();
                                if (SendChunks(data))
                                    haveSendFrame = true;
                                else return;
                            }

                            var waitData = (outputBufferPosition > 0)
                                           && ((outputBufferPosition - outputBufferReadPosition) < _requested);

                            // Пытаемся читать? 
                            if (haveSendFrame || (FixedUsbReceive && waitData))
                            {
                                var total = 0;
                                var totalReaded = 0;

                                while (error == ErrorCode.None)
                                {
                                    if (_isDisposed)
                                        return;
                                    if (FixedUsbReceive && (haveSendFrame == false))
                                    {
                                        waitData = (outputBufferPosition > 0)
                                                   && ((outputBufferPosition - outputBufferReadPosition) < _requested);
                                        if (waitData == false) break;
                                        var aviableData = outputBufferPosition - outputBufferReadPosition;
                                        if (aviableData + total >= _requested) break;
                                    }

                                    
                                    error = reader.Transfer(readBuffer, totalReaded, maxReadSize, timeOut, out var count);                                  
                                    if (totalReaded > BUF_SIZE)
                                    {
                                        break;
                                    }

                                    totalReaded += count;
                                    total += count;
                                    // Checking end packet
                                    if (error != ErrorCode.None) break;
                                    if (count == 0) break;
                                    if (count < maxReadSize) break;

                                    // Checking size of packet !!!!!!
                                    if (FixedUsbReceive)
                                    {
                                        if (total >= _requested)
                                        {
                                            lock (_readLock)
                                            {
                                                Buffer.BlockCopy(readBuffer, 0, outputBuffer, outputBufferPosition, totalReaded);
                                                outputBufferPosition += totalReaded;
                                            }
                                            totalReaded = 0;
                                            total = 0;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Checking end packet
                                        if (error != ErrorCode.None) break;
                                        if (count == 0) break;
                                        if (count < maxReadSize) break;
                                    }
                                }

                                if (totalReaded > 0)
                                {
                                    lock (_readLock)
                                    {
                                        Buffer.BlockCopy(readBuffer, 0, outputBuffer, outputBufferPosition, totalReaded);
                                        outputBufferPosition += totalReaded;
                                    }
                                }

                            }
                            else
                                Thread.Sleep(5);
                        }
                        catch (ThreadAbortException)
                        {
                            return;
                        }
                        catch
                        {
                            // ignored
                        }
                }
            }
            catch (ThreadAbortException)
            {
                _sendBuffer = null;
            }
            catch
            {
                // ignored
            }
        }

        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private bool SendChunks(byte[] bytesToSend)
        {
            var error = ErrorCode.None;
            var offset = 0;

            var packetSize = maxWtiteSize;
            while (offset < bytesToSend.Length)
            {
                var send = new byte[packetSize];
                Buffer.BlockCopy(bytesToSend, offset, send, 0, Math.Min(send.Length, bytesToSend.Length - offset));

                if (_isDisposed) return false;

                error = writer.Transfer(send, 0, send.Length, 200, out var bytesSend);
                if (error != ErrorCode.None)
                {
                    var usbDevice = DRUsbDevice as IUsbDevice;
                    if (usbDevice != null && ResetEnabled)
                    {
                        usbDevice.ResetDevice();
                        Task.Factory.StartNew(Dispose);
                    }

                    return false;
                }


                offset += packetSize;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void ClearReceiveStream()
        {
            try
            {
                lock (_readLock)
                {
                    outputBufferReadPosition = 0;
                    outputBufferPosition = 0;
                }
                _requested = 0;
            }
            catch
            {
                // ignored
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static byte[] Copy(byte[] buffer, int offset, int count)
        {
            var bytesToSend = new byte[count];
            Buffer.BlockCopy(buffer, offset, bytesToSend, 0, count);
            return bytesToSend;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Write(byte[] buffer, int offset, int count, int timeout = 500)
        {
            var bytesToSend = Copy(buffer, offset, count);
            if (_isDisposed) throw new ObjectDisposedException("DRUsbDirect");
            lock (_sendLock)
            {
                lock (_readLock)
                {
                    outputBufferReadPosition = 0;
                    outputBufferPosition = 0;
                }
                _sendBuffer = bytesToSend;
            }
            return count;
        }

#if !DEBUG
        [DebuggerHidden]
#endif
        public int Read(byte[] buffer, int offset, int count, int timeout = 5000)
        {
            if (_isDisposed) throw new ObjectDisposedException("DRUsbDirect");

            _requested = count;

            var sw = new Stopwatch();
            sw.Start();
            while (sw.ElapsedMilliseconds < timeout)
            {
                if (_isDisposed) throw new ObjectDisposedException("DRUsbDirect");
                if ((outputBufferPosition > 0) && ((outputBufferPosition - outputBufferReadPosition) >= count))
                {
                    _requested = 0;
                    break;
                }

                Thread.Sleep(1);
            }

            _requested = 0;

            lock (_readLock)
            {
                if ((outputBufferPosition > 0) && ((outputBufferPosition - outputBufferReadPosition) >= count))
                {
                    Buffer.BlockCopy(outputBuffer, outputBufferReadPosition, buffer, offset, count);
                    outputBufferReadPosition += count;
                    return count;
                }
            }

            throw new TimeoutException();
        }

        public void Dispose()
        {
            try
            {
                _isDisposed = true;

                TryAbortThread(_readThread);

                lock (staticInitLock)
                {
                    readBuffer = null;
                    outputBuffer = null;

                    reader?.Dispose();
                    writer?.Dispose();
                    reader = null;
                    writer = null;

                    if (DRUsbDevice != null)
                    {
                        if (DRUsbDevice.IsOpen)
                        {
                            // If this is a "whole" usb device (libusb-win32, linux libusb)
                            // it exposes an IUsbDevice interface. If not (WinUSB) the 
                            // 'wholeUsbDevice' variable will be null indicating this is 
                            // an interface of a device; it does not require or support 
                            // configuration and interface selection.
                            if (DRUsbDevice is IUsbDevice wholeUsbDevice)
                            {
                                // Release interface #0.
                                wholeUsbDevice.ReleaseInterface(0);
                            }

                            DRUsbDevice.Close();
                        }

                        DRUsbDevice?.Dispose();
                        DRUsbDevice = null;
                    }
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                Release();
            }
        }

        private static void Release()
        {
            try
            {
                UsbDevice.Exit();
            }
            catch
            {
                // ignored
            }
        }

        private static void TryAbortThread(Thread thread)
        {
            try
            {
                thread?.Interrupt();
            }
            catch
            {
                // ignored
            }
        }
    }
}
