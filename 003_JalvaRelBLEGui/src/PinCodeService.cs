using System.Threading.Tasks;
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// The Bluetooth PIN for the next pairing: SetDevice names the device, SetPin asks the user for
    /// the PIN; the platform's pairing receiver answers the pairing request of PendingDevice with
    /// PendingPin.
    /// </summary>
    public static class PinCodeService
    {
        /// <summary>Address as Android writes it (AA:BB:CC:DD:EE:FF).</summary>
        public static string PendingDevice { get; private set; }

        public static string PendingPin { get; private set; }

        public static void SetDevice(string address)
        {
            PendingDevice = address?.Replace('-', ':');
            PendingPin = null;
        }

        /// <summary>
        /// False when the user cancels or enters nothing.
        /// </summary>
        public static async Task<bool> SetPin(Page page)
        {
            var pin = await page.DisplayPromptAsync(Translate.Get("BTPin"), Translate.Get("DevicePin"), Translate.Get("Ok"), Translate.Get("Cancel"), keyboard: Keyboard.Numeric);
            if (string.IsNullOrEmpty(pin))
                return false;
            PendingPin = pin;
            return true;
        }
    }
}
