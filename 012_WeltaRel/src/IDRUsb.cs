/*
 * Common contract for the two USB transports, DRUsbDirect and DRUsbOriginal; UsbSelector picks one
 * and exposes it as Source.
 */
using System;

namespace WeltaRel
{
    public interface IDRUsb : IDisposable
    {
        bool IsDisposed { get; }
        void RestartDevice();
        void ClearReceiveStream();
        int Read(byte[] buffer, int offset, int count, int timeout = 5000);
        int Write(byte[] buffer, int offset, int count, int timeout = 500);
        int? FrameLimit { get; }

        bool ResetEnabled { get; set; }
    }
}
