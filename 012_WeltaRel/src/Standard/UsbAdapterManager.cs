/*
 * Wraps USBAdapter's static connection checks so that callers get false instead of an exception
 * when the probe or the property throws.
 */
namespace WeltaRel.Standard
{
    public static class UsbAdapterManager
    {
        public static bool ChechConnection()
        {
            try
            {
                return USBAdapter.ChechConnection();
            }
            catch
            {
                return false;
            }
        }

        public static bool HasConnected
        {
            get
            {
                try
                {
                    return USBAdapter.HasConnected;
                }
                catch
                {
                    return false;
                }
            }
        }
    }
}
