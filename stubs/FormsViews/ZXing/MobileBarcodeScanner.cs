// Stands in for ZXing.Mobile.MobileBarcodeScanner: scans a code with the camera.
// Headless there is no camera: every scan answers as cancelled (null).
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
            return Task.FromResult<Result>(null);
        }
    }
}
