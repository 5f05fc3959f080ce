/*
 * Android renderer that shows a CustomWebView's file through the bundled pdf.js viewer and turns
 * on pinch zoom. When a CustomWebView is attached, its Uri is URL-encoded into an asset path and
 * passed to the viewer as its file parameter. Later property changes reapply the zoom settings.
 */
using System.ComponentModel;
using System.Net;

using Android.Content;
using Android.Webkit;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PDUnit.Droid
{
    public class ZoomableWebViewRenderer : WebViewRenderer
    {
        public ZoomableWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            {
                if (e.NewElement != null)
                {
                    if (Element is CustomWebView webView)
                    {
                        // The viewer page loads the document from another file URL, so universal
                        // file access is enabled before loading.
                        Control.Settings.AllowUniversalAccessFromFileURLs = true;

                        Control.LoadUrl(string.Format("file:///android_asset/pdfjs/web/viewer.html?file={0}", string.Format("file:///android_asset/Content/{0}", WebUtility.UrlEncode(webView.Uri))));
                    }
                }
            }
        }

        /// <summary>
        /// Zoom settings are reapplied on each element property change once the native control
        /// exists. Pinch zoom stays on while the on-screen zoom buttons are hidden.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (Control != null)
            {
                Control.Settings.DefaultZoom = WebSettings.ZoomDensity.Far;
                Control.Settings.BuiltInZoomControls = true;
                Control.Settings.DisplayZoomControls = false;
            }
        }
    }
}
