using System;
using PDUnit.Communication.Auth;
using PDUnit.Communication.Data;
using PDUnit.Communication.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// Changes the user's password on the file server, stores the new login and calls back the
    /// page that opened it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        private readonly Action _changed;

        public ChangePasswordPage(Action changed)
        {
            _changed = changed;
            InitializeComponent();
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

        private async void Change_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(user.Text) || string.IsNullOrEmpty(password.Text) || string.IsNullOrEmpty(newPassword.Text))
                {
                    throw new Exception(Translate.Get("WrongUserNameOrPassword"));
                }
                busyIndicator.IsRunning = true;
                using (var server = new CloudClient(new ClientInterface(AppSettings.Default.FileServer, 10010)) { ChangePassword = true })
                {
                    await server.Register(new UserInfo { UserID = user.Text, Password = password.Text, NewPassword = newPassword.Text });
                }
                LoginStoreService.Service.SaveLogin(user.Text, newPassword.Text);
                _changed?.Invoke();
                await Navigation.PopAsync();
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
    }
}
