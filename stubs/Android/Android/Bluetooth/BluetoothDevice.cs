// Stands in for Mono.Android's Android.Bluetooth.BluetoothDevice: a remote device by address. Devices named in
// ANDROID_STUB_BT_DEVICES start bonded; CreateBond / removeBond change that. Sockets and GATT go to the device
// stand-ins on 127.0.0.1 (BluetoothSocket, BluetoothGatt).
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Java.Util;

namespace Android.Bluetooth
{
	[Register ("android/bluetooth/BluetoothDevice", DoNotGenerateAcw = true)]
	public sealed partial class BluetoothDevice : Java.Lang.Object, Android.OS.IParcelable
	{
		public const string ActionPairingRequest = "android.bluetooth.device.action.PAIRING_REQUEST";
		public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
		public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

		static readonly Dictionary<string, BluetoothDevice> devices = new Dictionary<string, BluetoothDevice> ();

		BluetoothDevice (string address, string name, Bond bond)
		{
			Address = address;
			Name = name;
			BondState = bond;
		}

		/// <summary>The one device object per address; a name from the bonded list is kept.</summary>
		internal static BluetoothDevice Get (string address, string name)
		{
			address = address.ToUpperInvariant ();
			lock (devices) {
				if (!devices.TryGetValue (address, out var device)) {
					var bonded = HostSettings.BondedDevices.Split (';').Select (e => e.Split ('=', 2))
						.FirstOrDefault (p => p.Length == 2 && p[1].Trim ().ToUpperInvariant () == address);
					device = new BluetoothDevice (address, bonded?[0].Trim (), bonded != null ? Bond.Bonded : Bond.None);
					devices[address] = device;
				}
				if (name != null && device.Name == null)
					device.Name = name;
				return device;
			}
		}

		public string Address { get; }

		public string Name { get; private set; }

		public Bond BondState { get; private set; }

		/// <summary>Bonding succeeds at once (the stand-in accepts every pairing).</summary>
		public bool CreateBond ()
		{
			BondState = Bond.Bonded;
			return true;
		}

		// Hidden on Android (reached through reflection as "removeBond").
		internal bool RemoveBond ()
		{
			BondState = Bond.None;
			return true;
		}

		public byte[] Pin { get; private set; }

		public bool SetPin (byte[] pin)
		{
			Pin = pin;
			return true;
		}

		public BluetoothSocket CreateRfcommSocketToServiceRecord (UUID uuid) => new BluetoothSocket (this, uuid);

		public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord (UUID uuid) => new BluetoothSocket (this, uuid);

		public BluetoothGatt ConnectGatt (Context context, bool autoConnect, BluetoothGattCallback callback)
		{
			var gatt = new BluetoothGatt (this, callback);
			gatt.Connect ();
			return gatt;
		}

		public override string ToString () => Address;
	}
}
