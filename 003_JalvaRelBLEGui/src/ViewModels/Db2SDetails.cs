/*
 * Describes DB2 devices: only settings are shown, opened in a DB2SettingsPage; there is no data
 * page, so GetDataPage returns null.
 */
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui.ViewModels
{
    public class Db2SDetails : IDetails
	{
		public string DeviceType => KEY;

		public bool NameVisible => false;

		public bool SettingsVisible => true;

		public bool DataVisible => false;

		public Page GetDataPage(BleDevice device)
		{
			return null;
		}

		public Page GetSettingsPage(BleDevice device)
		{
			return new DB2SettingsPage(device);
		}

		public static string KEY = "DB2";
	}
}
