/*
 * Settings page for a task provider that binds a view model built from the passed settings and
 * provider, and prefills the user and password entries from the stored login. The user can pick a
 * file server through a search page, register an account, or test the connection on port 10010
 * with a 5 second wait for the interface to become active. On leaving, the page stores the login,
 * saves the app settings and writes the view model's options into the shared settings collection
 * before persisting them through TaskProviderManager.
 */
using PDUnit.ViewModels;
using PDUnit.Providers;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PDUnit.Communication.Auth;
using PDUnit.Communication.IO;
using PDUnit.Communication.Data;
using PDUnit.Communication;

using System.Diagnostics;
using System.Net.Sockets;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmartPdProviderPage : ContentPage
    {
        /// <summary>
        /// Used as BindingContext; Save reads its FixedDuration, Duration and AutoJump, and
        /// SetSetverName writes its FileServer.
        /// </summary>
        SmartPDTaskProviderViewModel viewModel;
        /// <summary>
        /// The same collection instance is given to the view model, and Save writes its keys into
        /// it before persisting it.
        /// </summary>
        readonly KeyValueSettingsCollection _settings;
        readonly ITaskProvider _provider;

        public SmartPdProviderPage(KeyValueSettingsCollection settings, ITaskProvider provider)
        {
            _settings = settings;
            _provider = provider;

            // Must run before SetUser, which writes into the XAML-named user and password entries.
            InitializeComponent();

            BindingContext = viewModel = new SmartPDTaskProviderViewModel(settings, provider);

            SetUser();
        }

        async void Save()
        {
            try
            {
                // Boolean flags are stored as "1" or "0", and Duration as its ToString text.
                _settings["FMT"] = viewModel.FixedDuration ? "1" : "0";
                _settings["FMTD"] = viewModel.Duration.ToString();
                _settings["AJ"] = viewModel.AutoJump ? "1" : "0";

                await TaskProviderManager.SaveProviderSettings(_provider, _settings);
            }
            catch (Exception ex)
            {
                // The error is shown rather than rethrown, because the async void caller cannot
                // observe it.
                this.OutError(ex);
            }
        }

        private void SetUser()
        {
            try
            {
                // The entries stay unchanged when no login is stored, and any store exception is
                // swallowed so the page still opens.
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
                // SetSetverName is passed as a delegate, so the chosen name reaches the view model
                // through that method.
                await Navigation.PushAsync(new FindServerPage(SetSetverName));
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        private async void SetSetverName(string serverName)
        {
            viewModel.FileServer = serverName;

            // Register and Test connect to AppSettings.Default.FileServer.
            await AppSettings.Default.SaveAsync();
        }

        public async void Register_Clicked(object sender, EventArgs e)
        {
            try
            {
                // This check runs before the busy indicator starts, and its exception lands in the
                // generic catch below.
                if (string.IsNullOrEmpty(user.Text) ||
                    string.IsNullOrEmpty(password.Text))
                {
                    throw new Exception(Translate.Get("WrongUserNameOrPassword"));
                }

                busyIndicator.IsRunning = true;

                // The using blocks dispose the client first, then the interface.
                using (var ifc = new ClientInterface(AppSettings.Default.FileServer, 10010))
                using (var server = new CloudClient(ifc))
                {
                    ifc.Active = true;

                    Stopwatch stp = new Stopwatch();

                    stp.Start();

                    // Polls Active every 5 ms for up to 5000 ms. For example, if Active turns true
                    // at 40 ms, the loop exits after about eight delays; if it is still false at
                    // 5000 ms, the check below throws TimeoutException.
                    while (stp.ElapsedMilliseconds < 5000)
                    {
                        if (ifc.Active)
                        {
                            break;
                        }
                        else
                        {
                            await Task.Delay(5);
                        }
                    }

                    if (!ifc.Active)
                    {
                        throw new TimeoutException();
                    }

                    await server.Register(new UserInfo() { UserID = user.Text, Password = password.Text });

                    await DisplayAlert(Translate.Get("Done"), Translate.Get("ConnectionSuccess"), Translate.Get("Ok"));
                }
            }           
            catch (AuthException aex)
            {
                // This catch must precede the generic one, so authentication failures get
                // OutAuthErrorAsync.
                await this.OutAuthErrorAsync(aex);
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
            finally
            {
                // Resets the indicator on success, on validation errors and on timeouts alike.
                busyIndicator.IsRunning = false;
            }
        }

        public async void Test_Clicked(object sender, EventArgs e)
        {
            try
            {
                busyIndicator.IsRunning = true;

                using (var ifc = new ClientInterface(AppSettings.Default.FileServer, 10010))
                using (var server = new CloudClient(ifc))
                {
                    ifc.Active = true;

                    Stopwatch stp = new Stopwatch();

                    stp.Start();

                    while (stp.ElapsedMilliseconds < 5000)
                    {
                        if (ifc.Active)
                        {
                            break;
                        }
                        else
                        {
                            await Task.Delay(5);
                        }
                    }

                    if (!ifc.Active)
                    {
                        throw new TimeoutException();
                    }


                    // Credentials are attached only when both fields are filled; otherwise the
                    // request goes out with no ClientUser set.
                    if (!string.IsNullOrEmpty(user.Text) && !string.IsNullOrEmpty(password.Text))
                    {
                        server.ClientUser = new UserInfo { UserID = user.Text, Password = password.Text };
                    }

                    // The null request serves as the round trip whose completion is reported as
                    // success.
                    await server.RequestAsync(null);

                    await DisplayAlert(Translate.Get("Done"), Translate.Get("ConnectionSuccess"), Translate.Get("Ok"));
                }
            }
            catch (AuthException aex)
            {
                await this.OutAuthErrorAsync(aex);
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

        protected async override void OnDisappearing()
        {
            try
            {
                // The login is stored first, so it persists even if a later step throws; every
                // exception here is swallowed.
                LoginStoreService.Service.SaveLogin(user.Text, password.Text);

                await AppSettings.Default.SaveAsync();

                base.OnDisappearing();

                // Save is not awaited and reports its own errors through OutError.
                Save();
            }
            catch
            {

            }
        }
    }
}
