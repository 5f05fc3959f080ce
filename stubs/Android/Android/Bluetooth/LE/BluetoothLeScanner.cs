// Stands in for Mono.Android's Android.Bluetooth.LE scanner (BluetoothLeScanner, ScanCallback, ScanResult,
// ScanRecord, ScanSettings, ScanFilter and their enums). While a scan runs, the advertisement file that the
// setting ANDROID_STUB_BLE_ADS names is read every second and each of its lines is reported as a scan result.
// A line (blank lines and lines starting with # are skipped):
//   <address>;<rssi>;<device name or empty>;<manufacturer id hex>=<payload hex>[,<id>=<payload>...]
//   e.g.  00:1A:7D:DA:71:13;-61;VS2;000D=0102A0FF
// Filters are not applied (the callers pass none).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Runtime;

namespace Android.Bluetooth.LE
{
	[Register ("android/bluetooth/le/BluetoothLeScanner", DoNotGenerateAcw = true)]
	public sealed partial class BluetoothLeScanner : Java.Lang.Object
	{
		internal static readonly BluetoothLeScanner Instance = new BluetoothLeScanner ();

		readonly Dictionary<ScanCallback, Timer> scans = new Dictionary<ScanCallback, Timer> ();

		BluetoothLeScanner ()
		{
		}

		public void StartScan (ScanCallback callback) => StartScan (null, null, callback);

		public void StartScan (IList<ScanFilter> filters, ScanSettings settings, ScanCallback callback)
		{
			lock (scans) {
				if (scans.ContainsKey (callback)) {
					callback.OnScanFailed (ScanFailure.AlreadyStarted);
					return;
				}
				scans[callback] = new Timer (_ => Report (callback), null, 0, 1000);
			}
		}

		public void StopScan (ScanCallback callback)
		{
			lock (scans) {
				if (scans.Remove (callback, out var timer))
					timer.Dispose ();
			}
		}

		void Report (ScanCallback callback)
		{
			var file = HostSettings.AdvertisementFile;
			if (string.IsNullOrEmpty (file) || !System.IO.File.Exists (file))
				return;
			string[] lines;
			try {
				lines = System.IO.File.ReadAllLines (file);
			} catch (IOException) {
				return;
			}
			foreach (var line in lines) {
				lock (scans)
					if (!scans.ContainsKey (callback))
						return;
				var result = ScanResult.Parse (line);
				if (result != null)
					callback.OnScanResult (ScanCallbackType.AllMatches, result);
			}
		}
	}

	[Register ("android/bluetooth/le/ScanCallback", DoNotGenerateAcw = true)]
	public abstract partial class ScanCallback : Java.Lang.Object
	{
		protected ScanCallback ()
		{
		}

		protected ScanCallback (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public virtual void OnScanResult ([GeneratedEnum] ScanCallbackType callbackType, ScanResult result)
		{
		}

		public virtual void OnBatchScanResults (IList<ScanResult> results)
		{
		}

		public virtual void OnScanFailed ([GeneratedEnum] ScanFailure errorCode)
		{
		}
	}

	[Register ("android/bluetooth/le/ScanResult", DoNotGenerateAcw = true)]
	public sealed partial class ScanResult : Java.Lang.Object, Android.OS.IParcelable
	{
		ScanResult (BluetoothDevice device, int rssi, ScanRecord record)
		{
			Device = device;
			Rssi = rssi;
			ScanRecord = record;
		}

		public BluetoothDevice Device { get; }

		public int Rssi { get; }

		public ScanRecord ScanRecord { get; }

		public long TimestampNanos { get; } = DateTime.UtcNow.Ticks * 100;

		/// <summary>One line of the advertisement file; null for a blank, comment or malformed line.</summary>
		internal static ScanResult Parse (string line)
		{
			line = line.Trim ();
			if (line.Length == 0 || line.StartsWith ("#", StringComparison.Ordinal))
				return null;
			var fields = line.Split (';');
			if (fields.Length < 4 || !BluetoothAdapter.CheckBluetoothAddress (fields[0].Trim ()) || !int.TryParse (fields[1].Trim (), out var rssi))
				return null;
			var data = new Dictionary<int, byte[]> ();
			try {
				foreach (var entry in fields[3].Split (',', StringSplitOptions.RemoveEmptyEntries)) {
					var parts = entry.Split ('=', 2);
					data[int.Parse (parts[0].Trim (), NumberStyles.HexNumber)] = Convert.FromHexString (parts.Length > 1 ? parts[1].Trim () : "");
				}
			} catch (FormatException) {
				return null;
			}
			var name = fields[2].Trim ();
			var device = BluetoothDevice.Get (fields[0].Trim (), name.Length > 0 ? name : null);
			return new ScanResult (device, rssi, new ScanRecord (name.Length > 0 ? name : null, data));
		}
	}

	[Register ("android/bluetooth/le/ScanRecord", DoNotGenerateAcw = true)]
	public sealed partial class ScanRecord : Java.Lang.Object
	{
		readonly Dictionary<int, byte[]> manufacturerData;

		internal ScanRecord (string deviceName, Dictionary<int, byte[]> manufacturerData)
		{
			DeviceName = deviceName;
			this.manufacturerData = manufacturerData;
		}

		public string DeviceName { get; }

		public byte[] GetManufacturerSpecificData (int manufacturerId) => manufacturerData.TryGetValue (manufacturerId, out var data) ? data : null;

		/// <summary>The raw advertisement: the name and manufacturer data as AD structures.</summary>
		public byte[] GetBytes ()
		{
			var bytes = new List<byte> ();
			if (DeviceName != null) {
				var name = System.Text.Encoding.UTF8.GetBytes (DeviceName);
				bytes.Add ((byte) (name.Length + 1));
				bytes.Add (0x09);
				bytes.AddRange (name);
			}
			foreach (var entry in manufacturerData) {
				bytes.Add ((byte) (entry.Value.Length + 3));
				bytes.Add (0xFF);
				bytes.Add ((byte) entry.Key);
				bytes.Add ((byte) (entry.Key >> 8));
				bytes.AddRange (entry.Value);
			}
			return bytes.ToArray ();
		}
	}

	[Register ("android/bluetooth/le/ScanSettings", DoNotGenerateAcw = true)]
	public sealed partial class ScanSettings : Java.Lang.Object
	{
		public ScanMode ScanMode { get; private set; } = ScanMode.LowPower;
		public bool Legacy { get; private set; } = true;
		public long ReportDelayMillis { get; private set; }

		public sealed partial class Builder : Java.Lang.Object
		{
			readonly ScanSettings settings = new ScanSettings ();

			public Builder SetScanMode (ScanMode scanMode) { settings.ScanMode = scanMode; return this; }
			public Builder SetLegacy (bool legacy) { settings.Legacy = legacy; return this; }
			public Builder SetReportDelay (long reportDelayMillis) { settings.ReportDelayMillis = reportDelayMillis; return this; }
			public ScanSettings Build () => settings;
		}
	}

	[Register ("android/bluetooth/le/ScanFilter", DoNotGenerateAcw = true)]
	public sealed partial class ScanFilter : Java.Lang.Object
	{
	}

	public enum ScanMode
	{
		Opportunistic = -1,
		LowPower = 0,
		Balanced = 1,
		LowLatency = 2,
	}

	public enum ScanCallbackType
	{
		AllMatches = 1,
		FirstMatch = 2,
		MatchLost = 4,
	}

	public enum ScanFailure
	{
		AlreadyStarted = 1,
		ApplicationRegistrationFailed = 2,
		InternalError = 3,
		FeatureUnsupported = 4,
	}
}
