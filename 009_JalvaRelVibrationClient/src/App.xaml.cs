/*
 * Sets up the application root as a navigation page wrapping MainPage, so pages can push others;
 * the lifecycle handlers do nothing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.Vibration.Client
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new NavigationPage(new MainPage());
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
