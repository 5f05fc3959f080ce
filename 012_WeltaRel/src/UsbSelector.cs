/*
 * Opens the USB device and chooses a transport for it. At most one transport is live per process:
 * each new selector disposes the previous one, tracked in the static CurrentUsb. A static
 * stopwatch, restarted on every open and read, blocks new selectors for five seconds after
 * activity. Dispose stops the watch and lifts that block.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using LibUsbDotNet;
using LibUsbDotNet.Main;

namespace WeltaRel
{
    public class UsbSelector : IDisposable
    {
        public IDRUsb CreateUsb()
        {
            return null;
        }

        /// <summary>
        /// Example: a read finishes at t=0, so a selector created at t=3 s throws UsbOpenException.
        /// The guard runs before the current transport is disposed, so that transport survives.
        /// </summary>
        public UsbSelector(bool forceDirect = false)
        {
            lock (staticInitLock)
            {
                if (ActiveWatch.IsRunning && ActiveWatch.ElapsedMilliseconds < 5000)
                    throw new UsbOpenException();

                if (CurrentUsb != null)
                {
                    if (CurrentUsb.IsDisposed)
                        CurrentUsb = null;
                    else
                    {
                        CurrentUsb.Dispose();
                        CurrentUsb = null;                      
                    }
                }

                var usbDevice = UsbDevice.OpenUsbDevice(UsbFinder);

                if (usbDevice == null) throw new UsbOpenException();
                // Protocol 1 always selects DRUsbDirect. Any other value selects DRUsbOriginal
                // unless forceDirect is set.
                switch (usbDevice.Info.Descriptor.Protocol)
                {
                    case 1:
                        Source = new DRUsbDirect(usbDevice);
                        break;                       
                    default:
                        if(forceDirect) 
                            Source = new DRUsbDirect(usbDevice);
                        else
                            Source = new DRUsbOriginal(usbDevice);
                        break;
                }

                ActiveWatch.Restart();
                CurrentUsb = Source;
            }
        }

        public bool ResetEnabled
        {
            get => Source.ResetEnabled;
            set => Source.ResetEnabled = value;
        }

        public int? FrameLimit => Source?.FrameLimit;

        public IDRUsb Source { get; private set; }
        /// <summary>
        /// Also true when no transport was ever assigned.
        /// </summary>
        public bool IsDisposed => Source == null || Source.IsDisposed;

        public static bool DeviceExists()
        {
            try
            {
                var usbDevice = UsbDevice.OpenUsbDevice(UsbFinder);
                if (usbDevice == null) return false;
                usbDevice.Close();
                return true;
            }
            catch
            {
            }

            return false;
        }
        private static UsbDeviceFinder UsbFinder = new UsbDeviceFinder(1089, 20937);
        private static object staticInitLock = new object();

        /// <summary>
        /// Opening the selector disposes the current transport first. The device is reset and the
        /// selector is then disposed. Any failure, including the five-second guard, is ignored.
        /// </summary>
        public static async Task Restart(bool forceDirect = false)
        {
            await Task.Run(() =>
            {
                try
                {
                    using (var usb = new UsbSelector(forceDirect))
                    {
                        usb.Source?.RestartDevice();
                    }
                }
                catch
                {
                    // ignored
                }
            });
        }

        /// <summary>
        /// Static, so activity through any selector delays every later open.
        /// </summary>
        public static Stopwatch ActiveWatch { get; } = new Stopwatch();

        private static IDRUsb CurrentUsb { get; set; }

        public void ClearReadStream()
        {
            Source.ClearReceiveStream();
        }

        public int Write(byte[] buffer, int offset, int count, int timeout = 500)
            => Source.Write(buffer, offset, count, timeout);

        public int Read(byte[] buffer, int offset, int count, int timeout = 5000)
        {
            try
            {
                return Source.Read(buffer, offset, count, timeout);
            }
            finally
            {
                // Restarted in finally, so a timed-out read also counts as activity.
                ActiveWatch.Restart();
            }
        }      

        public void Dispose()
        {
            try
            {
                Source?.Dispose();
            }
            finally
            {
                lock (staticInitLock)
                {
                    // A stopped watch reports IsRunning false, which disables the constructor's
                    // five-second guard.
                    ActiveWatch.Stop();
                }
            }
        }
    }  
}
