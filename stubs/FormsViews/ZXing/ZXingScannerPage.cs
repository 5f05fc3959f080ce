// Stands in for ZXing.Net.Mobile.Forms.ZXingScannerPage: a page that scans a code with the camera.
// Headless there is no camera: once the page shows, it reads the code of the setting ANDROID_STUB_SCAN_TEXT (see
// MobileBarcodeScanner) and reports it off the UI thread, as the camera does; without the setting no code is ever
// read, so the scan ends only when the user leaves the page (cancelled).
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public ZXingScannerPage()
        {
            Content = new Label { Text = "No camera" };
        }

        public bool IsScanning { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
            var result = MobileBarcodeScanner.Read();
            if (result != null)
                Task.Run(() => { if (IsScanning) OnScanResult?.Invoke(result); });
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }
    }
}
