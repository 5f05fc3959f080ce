/*
 * Home page whose buttons open login or run a full sync through the shared ApiController. Any
 * exception is shown as an error alert instead of escaping the async void handler.
 */
using JalvaRel.Vibration.Client.ViewModels;
using JalvaRel.Vibration.Client.Views;
using System;
using Xamarin.Forms;

namespace JalvaRel.Vibration.Client
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        private async void auth_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new LoginPage());
            }
            catch (Exception exc)
            {
                await this.OutErrorAsync(exc);
            }
        }

        private async void data_Clicked(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception exc)
            {
                await this.OutErrorAsync(exc);
            }
        }

        /// <summary>
        /// The sync runs without a progress callback, so nothing reports progress while it runs.
        /// </summary>
        private async void sync_Clicked(object sender, EventArgs e)
        {
            try
            {
                await ApiController.Current.SyncAll();
            }
            catch (Exception exc)
            {
                await this.OutErrorAsync(exc);
            }
        }
    }
}
