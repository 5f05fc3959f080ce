/*
 * A login form edits a user object taken from ApiController, and its save handler sends those
 * credentials to the server, copies the returned role onto the user, saves it and closes the page.
 * Errors are shown to the user, and a busy flag stays set while the request runs.
 */
using JalvaRel.Vibration.Data.Api;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.Vibration.Client.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
	{
        public LoginPage()
        {
            InitializeComponent();
            var model = ApiController.Current?.UserOrDefault()?.Clone();
            // The same object is both ViewModel and binding context, so form edits reach what
            // save_Clicked reads.
            ViewModel = model;
            BindingContext = model;
        }

        public UserInfo ViewModel { get; }

        async void save_Clicked(object sender, EventArgs e)
        {
            try
            {
                ViewModel.IsBusy = true;
                // If any of the three fields is empty, nothing is sent and only the busy flag
                // toggles.
                if (!string.IsNullOrEmpty(ViewModel.Server) && !string.IsNullOrEmpty(ViewModel.UserID) && !string.IsNullOrEmpty(ViewModel.Password))
                {
                    var client = new VApiClient(ViewModel.Server, ViewModel.UserID, ViewModel.Password);
                    // The tree-node request both checks the credentials and supplies the role
                    // stored with the user.
                    var response = await client.RequestTreeNodes();
                    ViewModel.Role = response.Role;
                    ApiController.Current.SaveUser(ViewModel);
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
            finally
            {
                // Runs after success, failure or skipped input, so the busy flag always clears.
                ViewModel.IsBusy = false;
            }
        }
    }
}
