using Xamarin.Forms;

namespace PDUnit
{
    /// <summary>
    /// Web view for a bundled document: Uri names the file under the app's Content assets, which
    /// the platform renderer opens in its document viewer.
    /// </summary>
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(string), typeof(CustomWebView), default(string));

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }
    }
}
