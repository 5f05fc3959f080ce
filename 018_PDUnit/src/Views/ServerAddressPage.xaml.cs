/*
 * Hosts a server address view, gives it this page as its parent page, and saves the view's
 * contents whenever the page disappears.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServerAddressPage : ContentPage
    {
        public ServerAddressPage()
        {
            InitializeComponent();

            serverAddressView.ParentPage = this;
        }

        protected override async void OnDisappearing()
        {
            // The base handler runs only after Save finishes.
            await serverAddressView.Save();

            base.OnDisappearing();
        }
    }
}
