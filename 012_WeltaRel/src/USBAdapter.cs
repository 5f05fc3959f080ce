/*
 * Adapts a UsbSelector transport to the Modbus stream-resource interfaces. The adapter opens the
 * device in its constructor and tracks success in a process-wide HasConnected flag. Opening,
 * closing, writing and discarding are serialized on one static lock; Read is not taken under it.
 * Disposed or missing transports surface to the Modbus layer as TimeoutException.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Modbus.IO;
using System.Threading;
using LibUsbDotNet;

namespace WeltaRel
{
    public class USBAdapter : IStreamResourceReconnect, IUsbAdapter, IStreamResourceDeviceReset
    {
        /// <summary>
        /// Shared by all instances. It is set when any adapter opens, and cleared by Dispose or by
        /// an unexpected constructor failure.
        /// </summary>
        private static bool hasConnected = false;
        private static readonly object staticLock = new object();
        public bool ForceDirect { get; } = false;

        private UsbSelector _usb;
        private int _readTimeout = 7 * 1000;
        private int _writeTimeout = 100;


        public bool IsOpen { get; private set; } = false;
        public bool IsDisposed { get; set; } = false;

        /// <summary>
        /// A UsbOpenException only leaves IsOpen false and HasConnected unchanged. Any other
        /// exception clears HasConnected and is rethrown.
        /// </summary>
        public USBAdapter(bool forceDirect)
        {
            ForceDirect = forceDirect;
            lock (staticLock)
            {
                try
                {

                    _usb = new UsbSelector(ForceDirect);
                    IsOpen = true;
                    HasConnected = true;
                }
                catch (UsbOpenException)
                {
                    IsOpen = false;
                }
                catch (Exception)
                {
                    HasConnected = false;
                    throw;
                }
            }
        }

        public USBAdapter() : this(false)
        {
        }

        /// <summary>
        /// Null when the constructor failed to open a transport.
        /// </summary>
        public int? FrameLimit => _usb?.FrameLimit;

        /// <summary>
        /// Returns true at once if an adapter has connected. Otherwise it builds a throwaway
        /// UsbSelector, which disposes the active transport and throws within five seconds of
        /// recent activity; in that case the result is false.
        /// </summary>
        public static bool ChechConnection(bool forceDirect = false)
        {
            if (HasConnected)
                return true;
            lock (staticLock)
            {
                try
                {
                    using (new UsbSelector(forceDirect))
                    {
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }


        public static bool HasConnected
        {
            get { return hasConnected; }
            private set { hasConnected = value; }
        }

        /// <summary>
        /// Zero is the value reported as "no timeout".
        /// </summary>
        public int InfiniteTimeout => 0;

        public Int32 ReadTimeout
        {
            get { return _readTimeout; }
            set { _readTimeout = value; }
        }

        public Int32 WriteTimeout
        {
            get { return _writeTimeout; }
            set { _writeTimeout = value; }
        }

        public UsbSelector Source => _usb;


        #region IStreamResource Members

        /// <summary>
        /// IsOpen is cleared even when disposing the transport throws.
        /// </summary>
        public void Close()
        {
            lock (staticLock)
            {
                try
                {
                    _usb?.Dispose();
                }
                finally
                {
                    IsOpen = false;
                }
            }
        }

        public void DiscardInBuffer()
        {
            lock (staticLock)
            {
                _usb?.ClearReadStream(); 
            }
        }

        /// <summary>
        /// Returns silently when there is no live transport. A transport disposed mid-write is
        /// reported as a timeout.
        /// </summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            try
            {
                lock (staticLock)
                {
                    if (_usb == null) return;
                    if (_usb.IsDisposed) return;
                    _usb.Write(buffer, offset, count, _writeTimeout);
                }
            }
            catch (System.ObjectDisposedException)
            {
                throw new System.TimeoutException();
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Blocks for up to _readTimeout, 7000 ms by default. A missing or disposed transport is
        /// reported as a timeout.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            try
            {
                if (_usb == null || _usb.IsDisposed) throw new System.TimeoutException();
                return _usb.Read(buffer, offset, count, _readTimeout);
            }
            catch (System.ObjectDisposedException)
            {
                throw new System.TimeoutException();
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Acts only on Linux; elsewhere it does nothing. It closes the transport, shuts libusb
        /// down, waits two seconds and reopens. If this fails, the exception is swallowed and
        /// IsOpen and HasConnected keep their old values.
        /// </summary>
        public void TryReconnect()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    _usb?.Dispose();
                    UsbDevice.Exit();
                    Thread.Sleep(2000);
                    _usb = new UsbSelector(ForceDirect);
                    IsOpen = true;
                    HasConnected = true;
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Passed through to the active transport, where it decides whether a failed USB write
        /// resets the device.
        /// </summary>
        public bool ResetEnabled
        {
            get => _usb.ResetEnabled;
            set => _usb.ResetEnabled = value;
        }


        #endregion

        #region IDisposable Members

        /// <summary>
        /// HasConnected is cleared in finally, so the next ChechConnection probes the hardware
        /// again.
        /// </summary>
        public void Dispose()
        {
            try
            {
                IsDisposed = true;
                this.Close();
            }
            catch (Exception exc)
            {
                OutDebugMessage(exc);
            }
            finally
            {
                HasConnected = false;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                this.Dispose();
        }
        #endregion


        static void OutDebugMessage(Exception exc)
        {
            Debug.Print(exc.Message);
        }
    }
}
