/*
 * An About view whose constructor subscribes to the main page's IsPresentedChanged event, so that
 * server settings are saved each time the side panel starts hiding. Dispose detaches that handler.
 * Its buttons open about.pdf in a modal web view, launch the privacy policy address, and, after
 * five taps on a hidden control, push a hidden settings page onto the device page's navigation.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentView, IDisposable
    {
        /// <summary>
        /// Counts taps on the hidden settings control; it is reset once it reaches five.
        /// </summary>
        private int _clickCount;

        public AboutPage ()
        {
            InitializeComponent ();

            // If no main page exists yet, nothing is subscribed, so closing the panel will not
            // trigger a save.
            MainPage mp = MainPage.GetMainPage ();
            if (mp != null)
                mp.IsPresentedChanged += Main_IsPresentedChanged;
        }

        private async void Main_IsPresentedChanged (object sender, EventArgs e)
        {
            MasterDetailPage mdp = sender as MasterDetailPage;
            if (mdp != null)
            {
                // Acts only when IsPresented turns false, that is, while the panel is closing.
                if (!mdp.IsPresented)
                {
                    // начали прятать боковую панель
                    // сохраняем изменения (если они были)
                    // сохраняем параметры сервера
                    await serverAddressView?.Save ();
                }
            }
        }

        /// <summary>
        /// Passes through to serverAddressView.ParentPage. It reads null and ignores writes when
        /// that view is absent.
        /// </summary>
        public ContentPage Page
        {
            get => serverAddressView?.ParentPage;
            set
            {
                if (serverAddressView != null)
                    serverAddressView.ParentPage = value;
            }
        }

        private const string POLICY = "";

        private async void Details_Clicked (object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushModalAsync (new WebViewPage ("about.pdf"));
            }
            catch
            {
            }
        }

        private async void PrivacyPolicy_Clicked (object sender, EventArgs e)
        {
            try
            {
                if (String.IsNullOrEmpty (POLICY))
                    return;

                await Launcher.OpenAsync (new Uri (POLICY));
            }
            catch
            {
            }
        }

        private async void HiddenSettings_Clicked (object sender, EventArgs e)
        {
            _clickCount++;
            // Taps one to four do nothing. The fifth resets the count to 0 and pushes the page, so
            // reopening it takes five more taps.
            if (_clickCount >= 5)
            {
                try
                {
                    _clickCount = 0;

                    await MainPage.GetMainPage ()?.DevicePage?.Navigation?.PushModalAsync (new HiddenSettingsPage ());
                }
                catch
                {
                }
            }
        }

        public void Dispose ()
        {
            // Unsubscribes the same handler, so the main page no longer calls into this view.
            MainPage mp = MainPage.GetMainPage ();
            if (mp != null)
                mp.IsPresentedChanged -= Main_IsPresentedChanged;
        }
    }
}
