using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using LibUsbDotNet;
using LibUsbDotNet.Main;

namespace WeltaRel
{
    public class DRUsbDirect : IDRUsb
    {
        private const int BUF_SIZE = 131072;

        public UsbDevice DRUsbDevice;

        // device endpoints
        private UsbEndpointReader reader;
        private UsbEndpointWriter writer;

        public int? FrameLimit => null;
        private object _sendLock = new object();
        public bool IsDisposed { get; private set; } = false;

        public int WriteDelay { get; private set; } = 500;

        public bool CanResetDevice { get; private set; } = true;

        private static UsbDeviceFinder UsbFinder = new UsbDeviceFinder(1089, 20937);

        internal LockedStream ReceiveStream { get; private set; } = new LockedStream();




        public DRUsbDirect(UsbDevice device)
        {
            Init(device);
        }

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

#if !DEBUG
        [DebuggerHidden]
#endif
        private void Init(UsbDevice device)
        {
            IsDisposed = false;
            ClearReceiveStream();
            DRUsbDevice = device;
            if (DRUsbDevice == null) throw new UsbOpenException();
            // If this is a "whole" usb device (libusb-win32, linux libusb-1.0)
            // it will have an IUsbDevice interface. If not (WinUSB) the 
            // variable will be null indicating this is an interface of a 
            // device.
            if (DRUsbDevice is IUsbDevice wholeUsbDevice)
            {
                wholeUsbDevice.SetConfiguration(1);
                if (!wholeUsbDevice.ClaimInterface(0))
                {
                    Dispose();
                    throw new UsbOpenException();
                }

            }

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                IsLinux = true;
                reader = DRUsbDevice.OpenEndpointReader(ReadEndpointID.Ep01, 64);
                WriteDelay = 1000;
                CanResetDevice = false;       
            }
            else
                reader = DRUsbDevice.OpenEndpointReader(ReadEndpointID.Ep01, 64);
            reader.DataReceivedEnabled = true;
            reader.DataReceived += Reader_DataReceived;
            writer = DRUsbDevice.OpenEndpointWriter(WriteEndpointID.Ep02);
        }

        public bool IsLinux { get; private set; }
        public bool ResetEnabled
        {
            get => CanResetDevice;
            set => CanResetDevice = value;
        }
        private void Reader_DataReceived(object sender, EndpointDataEventArgs e)
        {
            try
            {
                if (e.Count > 0)
                {
                    ReceiveStream.Write(e.Buffer, 0, e.Count);
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        ///   Internal write function
        /// </summary>
        /// <param name="bytesToSend"> The bytes to send </param>
        /// <returns> Successful if it returns true </returns>
#if !DEBUG
        [DebuggerHidden]
#endif
        private bool Send(byte[] bytesToSend)
        {
            if (IsDisposed) return false;
            if (reader.IsDisposed || writer.IsDisposed) return false;
            var error = writer.Transfer(bytesToSend, 0, bytesToSend.Length, WriteDelay, out var b);
            if (IsDisposed) return false;
            if (error != ErrorCode.None && CanResetDevice)
            {
                if (DRUsbDevice is IUsbDevice usbDevice)
                {
                    ComplexRestart(usbDevice);
                    throw new TimeoutException();
                }
                return false;
            }

            return true;
        }

#if !DEBUG
        [DebuggerHidden]
#endif
        private void ComplexRestart(IUsbDevice oldDevice)
        {
            try
            {
                try
                {
                    oldDevice.ResetDevice();
                    Dispose();
                    System.Threading.Thread.Sleep(500);
                }
                finally
                {
                    for (var i = 0; i < 3; i++)
                        try
                        {
                            var restoreDevice = UsbDevice.OpenUsbDevice(UsbFinder);
                            if (restoreDevice != null)
                            {
                                Init(restoreDevice);
                                break;
                            }

                            throw new Exception();
                        }
                        catch
                        {
                            Dispose();
                            System.Threading.Thread.Sleep(500);
                        }
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                ClearReceiveStream();
            }
        }

        public void ClearReceiveStream()
        {
            try
            {
                if (ReceiveStream == null || ReceiveStream.IsDisposed) ReceiveStream = new LockedStream();
                ReceiveStream.Flush();
            }
            catch
            {
                // ignored
            }
        }
#if !DEBUG
        [DebuggerHidden]
#endif
        private static byte[] Copy(byte[] buffer, int offset, int count)
        {
            var bytesToSend = new byte[count];
            Buffer.BlockCopy(buffer, offset, bytesToSend, 0, count);
            return bytesToSend;
        }

        private static readonly object staticReadLock = new object();

#if !DEBUG
        [DebuggerHidden]
#endif
        public int Write(byte[] buffer, int offset, int count, int timeout = 500)
        {
            if (IsDisposed) throw new ObjectDisposedException("DRUsbDirect");
            var bytesToSend = Copy(buffer, offset, count);
            return Send(bytesToSend) ? count : 0;
        }

#if !DEBUG
        [DebuggerHidden]
#endif
        public int Read(byte[] buffer, int offset, int count, int timeout = 5000)
        {

            var sw = new Stopwatch();
            sw.Start();
            while (sw.ElapsedMilliseconds < timeout)
            {
                if (IsDisposed) throw new ObjectDisposedException("DRUsbDirect");
                if (ReceiveStream.Length - ReceiveStream.Position >= count) break;
                System.Threading.Thread.Sleep(1);
            }

            if (ReceiveStream.Length - ReceiveStream.Position < count)
                throw new TimeoutException();
            return ReceiveStream.Read(buffer, offset, count);
        }

        public void Dispose()
        {
            try
            {
                IsDisposed = true;
                ReceiveStream.Dispose();
                if (reader != null)
                {
                    reader.DataReceivedEnabled = false;
                    reader.DataReceived -= Reader_DataReceived;
                }
                System.Threading.Thread.Sleep(50);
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
                        DRUsbDevice?.Dispose();
                    }

                    DRUsbDevice = null;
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

     
    }

    internal class UsbBuffer
    {
        public UsbBuffer(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }
}
