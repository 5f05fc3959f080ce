// Not an Android type: the settings through which the host stands in for the device. Each is an environment
// variable:
//   ANDROID_STUB_DATA       the app's storage (files, external storage); default: <local app data>/AndroidHost
//   ANDROID_STUB_ASSETS     the app's assets folder; default: Assets beside the program
//   ANDROID_STUB_BT_PORT    TCP port on 127.0.0.1 that classic Bluetooth (RFCOMM) sockets connect to, and ports
//                           of single devices ("7001;AA:BB:CC:DD:EE:FF=7002", see BluetoothSocket.cs)
//   ANDROID_STUB_BT_DEVICES bonded devices, "Name=AA:BB:CC:DD:EE:FF;Name2=..."
//   ANDROID_STUB_GATT_PORT  TCP port on 127.0.0.1 of the GATT device stand-in (protocol in BluetoothGatt.cs)
//   ANDROID_STUB_BLE_ADS    file of BLE advertisements the scanner reports (format in BluetoothLeScanner.cs)
//   ANDROID_STUB_USB_STORAGE host folder of a USB stick plugged into the device (see UsbManager.cs)
// Android's /storage is the folder storage under the app's storage: emulated, self and the stick (usb).
using System;
using System.IO;

namespace Android
{
	internal static class HostSettings
	{
		static string Get (string name) => Environment.GetEnvironmentVariable (name);

		public static string DataRoot {
			get {
				var root = Get ("ANDROID_STUB_DATA");
				if (string.IsNullOrEmpty (root))
					root = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "AndroidHost");
				Directory.CreateDirectory (root);
				return root;
			}
		}

		public static string DataPath (string sub)
		{
			var path = Path.Combine (DataRoot, sub);
			Directory.CreateDirectory (path);
			return path;
		}

		public static string AssetsRoot {
			get {
				var root = Get ("ANDROID_STUB_ASSETS");
				return string.IsNullOrEmpty (root) ? Path.Combine (AppContext.BaseDirectory, "Assets") : root;
			}
		}

		public static int Port (string name) => int.TryParse (Get (name), out var port) ? port : 0;

		public static string BondedDevices => Get ("ANDROID_STUB_BT_DEVICES") ?? "";

		public static string AdvertisementFile => Get ("ANDROID_STUB_BLE_ADS");

		public static string UsbStorage => Get ("ANDROID_STUB_USB_STORAGE");

		/// <summary>The host path of an Android path: /storage/... lies in the folder storage, with the stick as usb.</summary>
		public static string HostPath (string path)
		{
			if (path != "/storage" && !path.StartsWith ("/storage/", StringComparison.Ordinal))
				return path;
			var root = DataPath ("storage");
			Directory.CreateDirectory (Path.Combine (root, "emulated"));
			Directory.CreateDirectory (Path.Combine (root, "self"));
			var usb = new FileInfo (Path.Combine (root, "usb"));
			if (usb.LinkTarget != UsbStorage) {
				if (usb.LinkTarget != null)
					usb.Delete ();
				if (!string.IsNullOrEmpty (UsbStorage))
					File.CreateSymbolicLink (usb.FullName, UsbStorage);
			}
			return root + path.Substring ("/storage".Length);
		}
	}
}
