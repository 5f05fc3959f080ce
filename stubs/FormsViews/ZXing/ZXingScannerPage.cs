// Stands in for ZXing.Net.Mobile.Forms.ZXingScannerPage: a page that scans a code with the camera.
// Headless there is no camera: no code is ever read, so the scan ends only when the user leaves the page (cancelled).
using Xamarin.Forms;
using ZXing;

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
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }
    }
}
