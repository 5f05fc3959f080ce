/*
 * Searches for servers for a one-minute span, shows each distinct one as it is reported, and
 * passes the chosen server's IP address to the caller's setter before closing the page. The
 * constructor starts the search through a ServerLocator. The locator's ServerInfo events are moved
 * onto the main thread and added to the collection that the list is bound to. A shared
 * CommCancellationToken is set to Abort when a server is picked or the page disappears.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PDUnit.Communication;
using PDUnit.Communication.TORROZO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindServerPage : ContentPage
    {
        private ObservableCollection<ServerInfo> _serverList = new ObservableCollection<ServerInfo>();
        private readonly CommCancellationToken   _token       = new CommCancellationToken();

        private readonly Action<string> _serverAddressSetter;
        public FindServerPage(Action<string> serverAddressSetter)
        {
            _serverAddressSetter = serverAddressSetter;
            InitializeComponent();
            // The collection itself is the binding context, so each item added in Sync appears in
            // the list without further calls.
            BindingContext = _serverList;
            Start();
        }

        #region NonPublic Methods
        private async void Start()
        {
            try
            {
                using (var locator = new ServerLocator { CanResponse = false })
                {
                    try
                    {
                        locator.ServerInfo += Locator_ServerInfo;
                        await locator.FindServer(TimeSpan.FromMinutes(1), _token);
                    }
                    finally
                    {
                        // Unsubscribing here detaches the handler even when the search throws,
                        // before the locator is disposed.
                        locator.ServerInfo -= Locator_ServerInfo;
                    }
                }
            }
            catch
            {
               // Any failure of the search closes the page rather than leaving an empty list open.
               await Navigation.PopAsync (); 
            }
        }

        private void Locator_ServerInfo(object sender, ServerInfoEventArgs e)
        {
            // Changes to the bound collection are marshalled to the UI thread.
            Device.BeginInvokeOnMainThread(
                () =>
                {
                    Sync(e.Info);
                }
            );
        }

        private void Sync(ServerInfo info)
        {
            try
            {
                // Entries are deduplicated by Title, so a second report with the same title is
                // dropped. The spinner stops when the first server is added.
                if (_serverList.All(i => i.Title != info.Title))
                {
                    _serverList.Add(info);
                    if (splash.IsRunning) splash.IsRunning = false;
                }
            }
            catch { }
        }
        #endregion

        #region Overrides
        protected override void OnDisappearing()
        {
            // Setting Abort signals the running search through the shared token once the page
            // leaves the screen.
            _token.Abort = true;
            base.OnDisappearing();
        }

        #endregion

        #region Event Handlers


        private async void OnSelection (object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (!(e.SelectedItem is ServerInfo info))
                    return;

                _serverAddressSetter.Invoke(info.IP.Address.ToString());
                _token.Abort = true;

                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        #endregion
    }
}
