/*
 * Displays a page whose web control loads the address passed to its constructor.
 */
using PDUnit.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPage : ContentPage
    {
        public WebViewPage(string uri)
        {
            InitializeComponent();

            web.Uri = uri;
        }

    }
}
