/*
 * Registers code-page encodings, sets BleDevice's undefined-sensor label from the translations,
 * and shows the main page inside a navigation bar with a fixed blue background and white text.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui {
	public partial class App : Application {
		public App() {
			System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
			InitializeComponent();
			BleDevice.SENSOR_UNDEFINED = Translate.Get("SensorUndefined");
			MainPage = GetMainPage();
		}

		public static Page GetMainPage() {
			string title = Translate.Get("MainPageTitle");
			MainPage mainPage = new MainPage() { Title = title };
			return new NavigationPage(mainPage) { BarBackgroundColor = Color.FromHex("#0970a6"), BarTextColor = Color.White };
		}
	}

}
