/*
 * A pair of hex integer constants equal to the decimal pair passed to each UsbDeviceFinder.
 */
namespace WeltaRel
{
    internal static class VSUsbConstants
    {
        public const int VC_USB_VID = 0x0451;
        public const int VC_USB_PID = 0x51C9;
    }
}
