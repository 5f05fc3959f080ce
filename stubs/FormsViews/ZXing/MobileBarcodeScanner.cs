// Stands in for ZXing.Mobile.MobileBarcodeScanner: scans a code with the camera.
// Headless there is no camera: the scan "reads" the text of the setting ANDROID_STUB_SCAN_TEXT (environment, read on
// each scan) as a QR code; without the setting the user cancelled (null).
using System;
using System.Threading.Tasks;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        // Android passes its Application here; headless there is nothing to keep.
        public static void Initialize(object application)
        {
        }

        public Task<Result> Scan()
        {
            return Task.FromResult(Read());
        }

        /// <summary>The code in front of the camera: ANDROID_STUB_SCAN_TEXT, or null when there is none.</summary>
        internal static Result Read()
        {
            var text = Environment.GetEnvironmentVariable("ANDROID_STUB_SCAN_TEXT");
            return string.IsNullOrEmpty(text) ? null : new Result(text, null, null, BarcodeFormat.QR_CODE);
        }
    }
}
