using PDUnit.Properties;
using PDUnit.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace PDUnit
{
    public partial class App : Application
    {
        public App()
        {
            // InitializeComponent loads the XAML-declared resources, so it must run before
            // MainPage and the about view are created.
            InitializeComponent();

            MainPage = new MainPage();

            MenuPage.SetView<AboutPage>(CustomVersionInfo.Current);
        }

        /// <summary>
        /// Back to the start page (TaskBroadcastReceiver, after a task file was handed in: the
        /// tasks page takes it when shown next).
        /// </summary>
        public void ResetMainPage()
        {
            MainPage = new MainPage();

            MenuPage.SetView<AboutPage>(CustomVersionInfo.Current);
        }

        /// <summary>
        /// Null until assigned.
        /// </summary>
        public static IBroadcast Broadcast { get; set; }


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
