// Stands in for Mono.Android's Android.Bluetooth.BluetoothManager, BluetoothAdapter and their enums. The host's
// adapter is on; its bonded devices come from the setting ANDROID_STUB_BT_DEVICES ("Name=AA:BB:CC:DD:EE:FF;...").
// Any address gives a remote device, as on Android.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Bluetooth.LE;
using Android.Runtime;

namespace Android.Bluetooth
{
	[Register ("android/bluetooth/BluetoothManager", DoNotGenerateAcw = true)]
	public sealed partial class BluetoothManager : Java.Lang.Object
	{
		internal static readonly BluetoothManager Instance = new BluetoothManager ();

		public BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;
	}

	[Register ("android/bluetooth/BluetoothAdapter", DoNotGenerateAcw = true)]
	public sealed partial class BluetoothAdapter : Java.Lang.Object
	{
		public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";

		BluetoothAdapter ()
		{
		}

		public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter ();

		public State State { get; private set; } = State.On;

		public bool IsEnabled => State == State.On;

		public bool Enable ()
		{
			State = State.On;
			return true;
		}

		public bool IsDiscovering => false;

		public BluetoothLeScanner BluetoothLeScanner => IsEnabled ? BluetoothLeScanner.Instance : null;

		/// <summary>The devices named by ANDROID_STUB_BT_DEVICES, read anew on each call.</summary>
		public ICollection<BluetoothDevice> BondedDevices {
			get {
				return HostSettings.BondedDevices.Split (';', StringSplitOptions.RemoveEmptyEntries)
					.Select (entry => entry.Split ('=', 2))
					.Where (parts => parts.Length == 2)
					.Select (parts => BluetoothDevice.Get (parts[1].Trim (), parts[0].Trim ()))
					.Where (d => d.BondState == Bond.Bonded)
					.ToList ();
			}
		}

		public BluetoothDevice GetRemoteDevice (string address)
		{
			if (!BluetoothAdapter.CheckBluetoothAddress (address))
				throw new Java.Lang.IllegalArgumentException (address + " is not a valid Bluetooth address");
			return BluetoothDevice.Get (address.ToUpperInvariant (), null);
		}

		public BluetoothDevice GetRemoteDevice (byte[] address)
		{
			if (address == null || address.Length != 6)
				throw new Java.Lang.IllegalArgumentException ("Bluetooth address must have 6 bytes");
			return GetRemoteDevice (string.Join (":", address.Select (b => b.ToString ("X2"))));
		}

		public static bool CheckBluetoothAddress (string address)
		{
			var parts = address?.Split (':');
			return parts != null && parts.Length == 6 && parts.All (p => p.Length == 2 && p.All (Uri.IsHexDigit));
		}
	}

	public enum State
	{
		Off = 10,
		TurningOn = 11,
		On = 12,
		TurningOff = 13,
	}

	public enum Bond
	{
		None = 10,
		Bonding = 11,
		Bonded = 12,
	}
}
