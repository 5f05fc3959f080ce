/*
 * Shows an image file in a WebView by embedding its bytes as a base64 data URI inside generated
 * HTML on a black background.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagePage : ContentPage
    {
        public ImagePage(string filePath)
        {
            InitializeComponent();

            web.Source = new HtmlWebViewSource
            {
                Html = @"<html><body style=""background-color: #000000;"" ><img style = ""max-width: 100%;  max-height: 100%;"" src=""" + GetImageSource(filePath) + @"""/></body></html>"
            };
        }

        static string GetImageSource(string filaNeme)
        {
            try
            {
                var imageBytes = File.ReadAllBytes(filaNeme);
                var ext = Path.GetExtension(filaNeme).Trim('.').ToLowerInvariant();
                // For example, "photo.PNG" gives "data:image/png;base64, …".
                return $"data:image/{ext};base64, {Convert.ToBase64String(imageBytes)}";
            }
            catch
            {
                // Any read failure yields null, which concatenates as an empty src.
                return null;
            }
        }
    }
}
