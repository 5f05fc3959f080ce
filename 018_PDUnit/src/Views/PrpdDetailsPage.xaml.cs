/*
 * Shows the details of a PrpdViewModel, rechecks its attributes each time the page appears, and
 * lets the user scan a barcode to set its TP code. Scanning pushes a ZXing scanner page. The first
 * result stops the scanner, pops the page on the main thread, then stores the code and saves the
 * attributes. Exceptions are reported through OutErrorAsync.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;

using PDUnit.ViewModels;


namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrpdDetailsPage : ContentPage
    {
        PrpdViewModel _viewModel;

        public PrpdDetailsPage()
        {
            InitializeComponent();
        }

        internal PrpdViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                // Resetting to null before assigning makes bindings refresh even when the same
                // model is assigned again.
                BindingContext = null;
                _viewModel = value;
                BindingContext = value;
            }
        }

        protected override void OnAppearing()
        {
            // Null-conditional because the page can appear before ViewModel has been set.
            _viewModel?.CheckAttributes();
            base.OnAppearing();
        }

        async Task ScanCallback(string code)
        {
            try
            {
                ViewModel.TPCode = code;
                await ViewModel.SaveAttributesAsync();
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        async void scan_Clicked(object sender, EventArgs e)
        {
            try
            {
                ZXingScannerPage scanPage = new ZXingScannerPage()
                {
                    Title = Translate.Get("Scan"),
                };

                scanPage.OnScanResult += (result) =>
                {
                    // Stops scanning so later frames raise no further results while the page is
                    // being popped.
                    scanPage.IsScanning = false;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // The scanner is popped before saving, so the save and any error report
                        // run with this page back on top.
                        await Navigation.PopAsync();
                        await ScanCallback(result.Text);
                    });
                };

                await Navigation.PushAsync(scanPage);
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }
    }
}
