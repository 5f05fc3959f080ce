/*
 * Opens the ZXing camera scanner and returns the decoded text, or null when the scanner returns no
 * result.
 */
using System;
using System.Threading.Tasks;
using JalvaRel.Vibration.Client;
using Plugin.Permissions;
using ZXing.Mobile;

namespace JalvaRel.BLE.Gui.Droid
{
  public class QRScannerTools : IQRScanner
  {
    public async Task<string> Scan ()
    {
      var scanner = new MobileBarcodeScanner();
      var result = await scanner.Scan();
      return result?.Text;
    }
  }
}
