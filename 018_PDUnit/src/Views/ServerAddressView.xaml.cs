/*
 * Code-behind for a panel where the user edits the file server address and login credentials,
 * bound to the shared AppSettings.Default instance. The login fields are filled from
 * LoginStoreService when the panel is built and again through the callback given to the
 * change-password page, and from the register page when it closes. Test connects to the server,
 * waits up to five seconds for the link, then sends one request with the entered credentials. Save
 * writes the credentials and settings, and failing handlers report through ParentPage, which must
 * be set first.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PDUnit.Communication.Auth;
using PDUnit.Communication.IO;
using PDUnit.Communication.Data;
using PDUnit.Communication;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServerAddressView : ContentView
    {
        public ServerAddressView()
        {
            InitializeComponent();
            // Bindings in the XAML write into the shared settings object, so a typed server name
            // reaches disk only when SaveAsync runs.
            BindingContext = AppSettings.Default;
            SetUser();
        }

        public ContentPage ParentPage { get; set; }

        private void SetUser()
        {
            // A failure reading the stored login is swallowed and leaves the fields as they were.
            try
            {
                if (LoginStoreService.Service.LoginExists())
                {
                    user.Text = LoginStoreService.Service.GetUserName();
                    password.Text = LoginStoreService.Service.GetPassword();
                }
            }
            catch
            {

            }
        }

        public async void Find_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The find page gets SetSetverName as a callback to hand back the chosen server
                // name.
                await Navigation.PushAsync(new FindServerPage(SetSetverName));
            }
            catch (Exception er)
            {
                await ParentPage.OutErrorAsync(er);
            }
        }

        private async void SetSetverName(string serverName)
        {
            // Unlike edits made through the binding, a name picked here is saved at once.
            AppSettings.Default.FileServer = serverName;
            await AppSettings.Default.SaveAsync();
        }

        public async void Register_Clicked(object sender, EventArgs e)
        {
            try
            {
                var page = new AddUserPage();
                // The handler copies the new account back into the fields when the modal page
                // closes.
                page.Disappearing += Page_Disappearing;
                await this.Navigation.PushModalAsync(page);
            }
            catch (Exception er)
            {
                await ParentPage.OutErrorAsync(er);
            }
        }

        private void Page_Disappearing(object sender, EventArgs e)
        {
            try
            {
                var page = sender as AddUserPage;
                if(page != null)
                {
                    // Unsubscribing makes the handler run once per opened page.
                    page.Disappearing -= Page_Disappearing;
                    // The fields change only when both values are non-empty, so a cancelled
                    // registration keeps the current entries.
                    if(!string.IsNullOrEmpty(page.User) && !string.IsNullOrEmpty(page.Pass))
                    {
                        user.Text = page.User;
                        password.Text = page.Pass;
                    }
                }
            }
            catch
            {

            }
        }

        public async void Test_Clicked(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    busyIndicator.IsRunning = true;
                    using (ClientInterface fileClientInterface = new ClientInterface(AppSettings.Default.FileServer, 10010))
                    using (CloudClient server = new CloudClient(fileClientInterface))
                    {
                        // Setting Active starts the connection, and the loop polls it every 5 ms
                        // for up to 5000 ms before giving up with a timeout.
                        fileClientInterface.Active = true;
                        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                        sw.Start();
                        while (sw.ElapsedMilliseconds < 5000)
                        {
                            if (fileClientInterface.Active)
                                break;
                            await Task.Delay(5);
                        }
                        if (!fileClientInterface.Active)
                            throw new TimeoutException();
                        // When either field is empty, the request is sent without a user.
                        if (!string.IsNullOrEmpty(user.Text) && !string.IsNullOrEmpty(password.Text))
                        {
                            server.ClientUser = new UserInfo { UserID = user.Text, Password = password.Text };
                        }
                        // A request with a null argument serves as the round-trip check, and an
                        // AuthException from it gets its own message.
                        await server.RequestAsync(null);
                        await ParentPage.DisplayAlert(Translate.Get("Done"), Translate.Get("ConnectionSuccess"), Translate.Get("Ok"));
                    }
                }
                catch (AuthException er)
                {
                    await ParentPage.OutAuthErrorAsync(er);
                    return;
                }
                catch (Exception er)
                {
                    await ParentPage.OutErrorAsync(er);
                    return;
                }
            }
            finally
            {
                // The finally block stops the indicator on success and on both error returns.
                busyIndicator.IsRunning = false;
            }
        }

        public async Task Save()
        {
            try
            {
                // The login is stored before the settings, and a failure in either is hidden from
                // the caller.
                LoginStoreService.Service.SaveLogin(user.Text, password.Text);
                await AppSettings.Default.SaveAsync();
            }
            catch
            {

            }
        }

        private async void ChangePass_Clicked(object sender, EventArgs e)
        {
            try
            {
                // SetUser is passed so the page can reload the fields from the store after a
                // password change.
                await Navigation.PushAsync(new ChangePasswordPage(SetUser));
            }
            catch (Exception er)
            {
                await ParentPage.OutErrorAsync(er);
            }
        }
    }
}
