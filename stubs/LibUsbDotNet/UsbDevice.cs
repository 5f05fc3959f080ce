// Stands in for LibUsbDotNet.UsbDevice. There is no USB stack here: OpenUsbDevice finds only devices
// attached in-process with Attach (none by default); a device subclass does the device side of transfers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LibUsbDotNet.Info;
using LibUsbDotNet.Main;

namespace LibUsbDotNet
{
    public abstract class UsbDevice : IDisposable
    {
        private static readonly List<UsbDevice> Attached = new List<UsbDevice>();

        protected UsbDevice(UsbDeviceInfo info, IList<UsbConfigInfo> configs)
        {
            Info = info;
            Configs = new ReadOnlyCollection<UsbConfigInfo>(configs);
        }

        /// <summary>Plugs a device into the (in-process) bus.</summary>
        public static void Attach(UsbDevice device)
        {
            lock (Attached) Attached.Add(device);
        }

        public static void Detach(UsbDevice device)
        {
            lock (Attached) Attached.Remove(device);
        }

        /// <summary>Opens the first attached device the finder matches, or gives null.</summary>
        public static UsbDevice OpenUsbDevice(UsbDeviceFinder finder)
        {
            lock (Attached)
                foreach (var device in Attached)
                    if (finder.Check(device))
                        return device.Open() ? device : null;
            return null;
        }

        /// <summary>Releases the USB library's context (nothing is held here).</summary>
        public static void Exit()
        {
        }

        public UsbDeviceInfo Info { get; }
        public ReadOnlyCollection<UsbConfigInfo> Configs { get; }
        public bool IsOpen { get; private set; }

        public virtual bool Open()
        {
            IsOpen = true;
            return true;
        }

        public virtual bool Close()
        {
            IsOpen = false;
            return true;
        }

        public UsbEndpointReader OpenEndpointReader(ReadEndpointID readEndpointID, int readBufferSize)
            => new UsbEndpointReader(this, (byte)readEndpointID, readBufferSize);

        public UsbEndpointWriter OpenEndpointWriter(WriteEndpointID writeEndpointID)
            => new UsbEndpointWriter(this, (byte)writeEndpointID);

        /// <summary>
        /// The device side of a bulk transfer: an OUT endpoint takes the bytes; an IN endpoint fills the
        /// buffer with what the device sends, waiting up to timeout ms (IoTimedOut with 0 bytes when none).
        /// </summary>
        protected internal abstract ErrorCode Transfer(byte endpointID, byte[] buffer, int offset, int length, int timeout, out int transferLength);

        public virtual void Dispose() => Close();
    }
}
