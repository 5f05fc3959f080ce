using System;
using PDUnit.Communication.Auth;
using PDUnit.Communication.Data;
using PDUnit.Communication.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// Registers a new user on the file server (AppSettings.Default.FileServer, port 10010). After a
    /// successful registration User and Pass hold the new login and the page closes.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddUserPage : ContentPage
    {
        public AddUserPage()
        {
            InitializeComponent();
        }

        public string User { get; private set; }

        public string Pass { get; private set; }

        private async void Register_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(user.Text) || string.IsNullOrEmpty(password.Text))
                {
                    throw new Exception(Translate.Get("WrongUserNameOrPassword"));
                }
                busyIndicator.IsRunning = true;
                using (var server = new CloudClient(new ClientInterface(AppSettings.Default.FileServer, 10010)))
                {
                    await server.Register(new UserInfo { UserID = user.Text, Password = password.Text });
                }
                User = user.Text;
                Pass = password.Text;
                await Navigation.PopModalAsync();
            }
            catch (AuthException ex)
            {
                await this.OutAuthErrorAsync(ex);
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
            finally
            {
                busyIndicator.IsRunning = false;
            }
        }

        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
