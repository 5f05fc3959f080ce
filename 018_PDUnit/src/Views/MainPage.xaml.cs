using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// The app's root: the side menu (MenuPage) and, as detail, the device list in a navigation
    /// page. IsPresentedChanged (inherited) tells the menu's views when the menu closes.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();

            DevicePage = new DeviceManagerPage();
            Detail = new NavigationPage(DevicePage);
        }

        /// <summary>
        /// The device list page; its Navigation opens pages over the detail.
        /// </summary>
        public Page DevicePage { get; }

        public MenuPage Menu => menu;

        /// <summary>
        /// The application's main page when it is this type, otherwise null.
        /// </summary>
        public static MainPage GetMainPage()
        {
            return Application.Current?.MainPage as MainPage;
        }
    }
}
