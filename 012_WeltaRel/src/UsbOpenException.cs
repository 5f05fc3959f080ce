/*
 * Signals that the USB device could not be opened, claimed or, within the cooldown, reopened.
 */
using System;

namespace WeltaRel
{
    public class UsbOpenException : Exception
    {
        public UsbOpenException()
        {
        }
    }
}
