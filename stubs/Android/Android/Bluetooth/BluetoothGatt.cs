// Stands in for Mono.Android's Android.Bluetooth.BluetoothGatt and BluetoothGattCallback. A GATT connection is a
// TCP connection to the GATT device stand-in on 127.0.0.1, port ANDROID_STUB_GATT_PORT. Operations return at
// once and answer through the callback on a worker thread, as on Android. The stand-in speaks lines of text
// (UUIDs in lower case, values in hex):
//   -> CONNECT <address>              <- OK | ERR <text>
//   -> SERVICES                       <- SERVICE <service> <characteristic>[,<characteristic>...] (one per service), END
//   -> READ <service> <characteristic>          <- VALUE <hex> | ERR <text>
//   -> WRITE <service> <characteristic> <hex>   <- OK | ERR <text>
//   -> NOTIFY <service> <characteristic> 1|0    <- OK | ERR <text>
//   <- CHANGED <service> <characteristic> <hex>    (a notification, at any time)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;
using Java.Util;

namespace Android.Bluetooth
{
	[Register ("android/bluetooth/BluetoothGatt", DoNotGenerateAcw = true)]
	public sealed partial class BluetoothGatt : Java.Lang.Object
	{
		static readonly TimeSpan answerTimeout = TimeSpan.FromSeconds (10);

		readonly BluetoothGattCallback callback;
		readonly object requestLock = new object ();
		readonly List<BluetoothGattService> services = new List<BluetoothGattService> ();
		TcpClient client;
		StreamWriter writer;
		BlockingCollection<string> answers;

		internal BluetoothGatt (BluetoothDevice device, BluetoothGattCallback callback)
		{
			Device = device;
			this.callback = callback;
		}

		public BluetoothDevice Device { get; }

		public IList<BluetoothGattService> Services {
			get {
				lock (services)
					return services.ToList ();
			}
		}

		bool Connected => client?.Connected == true;

		public bool Connect ()
		{
			if (Connected)
				return true;
			Task.Run (() => {
				var ok = Open ();
				callback?.OnConnectionStateChange (this, ok ? GattStatus.Success : GattStatus.Failure, ok ? ProfileState.Connected : ProfileState.Disconnected);
			});
			return true;
		}

		bool Open ()
		{
			var port = HostSettings.Port ("ANDROID_STUB_GATT_PORT");
			if (port <= 0)
				return false;
			try {
				client = new TcpClient ();
				client.Connect (IPAddress.Loopback, port);
				var stream = client.GetStream ();
				writer = new StreamWriter (stream) { AutoFlush = true, NewLine = "\n" };
				answers = new BlockingCollection<string> ();
				var reader = new StreamReader (stream);
				var queue = answers;
				new Thread (() => ReadLines (reader, queue)) { IsBackground = true }.Start ();
				return Request ("CONNECT " + Device.Address) == "OK";
			} catch (Exception) {
				Drop ();
				return false;
			}
		}

		void ReadLines (StreamReader reader, BlockingCollection<string> queue)
		{
			try {
				string line;
				while ((line = reader.ReadLine ()) != null) {
					if (line.StartsWith ("CHANGED ", StringComparison.Ordinal))
						Changed (line.Split (' '));
					else
						queue.Add (line);
				}
			} catch (Exception) {
			} finally {
				queue.CompleteAdding ();
			}
			if (client != null && answers == queue) {
				Drop ();
				callback?.OnConnectionStateChange (this, GattStatus.Success, ProfileState.Disconnected);
			}
		}

		void Changed (string[] parts)
		{
			if (parts.Length < 3)
				return;
			var characteristic = Find (parts[1], parts[2]);
			if (characteristic == null)
				return;
			characteristic.SetValue (parts.Length > 3 ? Convert.FromHexString (parts[3]) : Array.Empty<byte> ());
			callback?.OnCharacteristicChanged (this, characteristic);
		}

		BluetoothGattCharacteristic Find (string service, string characteristic)
		{
			return Services.FirstOrDefault (s => s.Uuid.ToString () == service)?.Characteristics.FirstOrDefault (c => c.Uuid.ToString () == characteristic);
		}

		/// <summary>Sends one line and waits for its answer; null when the link is gone or the stand-in is silent.</summary>
		string Request (string line)
		{
			lock (requestLock) {
				var queue = answers;
				if (queue == null || writer == null)
					return null;
				try {
					writer.WriteLine (line);
					return queue.TryTake (out var answer, answerTimeout) ? answer : null;
				} catch (Exception) {
					return null;
				}
			}
		}

		List<string> RequestList (string line)
		{
			var lines = new List<string> ();
			lock (requestLock) {
				for (var answer = Request (line); answer != null && answer != "END"; answer = answers != null && answers.TryTake (out var next, answerTimeout) ? next : null)
					lines.Add (answer);
			}
			return lines;
		}

		void Drop ()
		{
			var c = client;
			client = null;
			writer = null;
			answers = null;
			c?.Dispose ();
		}

		public void Disconnect ()
		{
			if (client == null)
				return;
			Drop ();
			Task.Run (() => callback?.OnConnectionStateChange (this, GattStatus.Success, ProfileState.Disconnected));
		}

		public void Close () => Drop ();

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				Drop ();
			base.Dispose (disposing);
		}

		public bool DiscoverServices ()
		{
			if (!Connected)
				return false;
			Task.Run (() => {
				var found = new List<BluetoothGattService> ();
				foreach (var line in RequestList ("SERVICES")) {
					var parts = line.Split (' ');
					if (parts.Length < 2 || parts[0] != "SERVICE")
						continue;
					var service = new BluetoothGattService (UUID.FromString (parts[1]), GattServiceType.Primary);
					foreach (var id in (parts.Length > 2 ? parts[2] : "").Split (',', StringSplitOptions.RemoveEmptyEntries))
						service.AddCharacteristic (new BluetoothGattCharacteristic (UUID.FromString (id), GattProperty.Read | GattProperty.Write | GattProperty.Notify, GattPermission.Read | GattPermission.Write));
					found.Add (service);
				}
				lock (services) {
					services.Clear ();
					services.AddRange (found);
				}
				callback?.OnServicesDiscovered (this, found.Count > 0 ? GattStatus.Success : GattStatus.Failure);
			});
			return true;
		}

		public BluetoothGattService GetService (UUID uuid) => Services.FirstOrDefault (s => s.Uuid.Equals (uuid));

		public bool ReadCharacteristic (BluetoothGattCharacteristic characteristic)
		{
			if (!Connected || characteristic?.Service == null)
				return false;
			Task.Run (() => {
				var answer = Request ($"READ {characteristic.Service.Uuid} {characteristic.Uuid}");
				var ok = answer != null && answer.StartsWith ("VALUE", StringComparison.Ordinal);
				if (ok)
					characteristic.SetValue (answer.Length > 6 ? Convert.FromHexString (answer.Substring (6).Trim ()) : Array.Empty<byte> ());
				callback?.OnCharacteristicRead (this, characteristic, ok ? GattStatus.Success : GattStatus.Failure);
			});
			return true;
		}

		public bool WriteCharacteristic (BluetoothGattCharacteristic characteristic)
		{
			if (!Connected || characteristic?.Service == null)
				return false;
			var value = characteristic.GetValue () ?? Array.Empty<byte> ();
			Task.Run (() => {
				var answer = Request ($"WRITE {characteristic.Service.Uuid} {characteristic.Uuid} {Convert.ToHexString (value)}");
				callback?.OnCharacteristicWrite (this, characteristic, answer == "OK" ? GattStatus.Success : GattStatus.Failure);
			});
			return true;
		}

		/// <summary>Turns the stand-in's notifications for the characteristic on or off (answered at once, as on Android).</summary>
		public bool SetCharacteristicNotification (BluetoothGattCharacteristic characteristic, bool enable)
		{
			if (!Connected || characteristic?.Service == null)
				return false;
			return Request ($"NOTIFY {characteristic.Service.Uuid} {characteristic.Uuid} {(enable ? 1 : 0)}") == "OK";
		}

		/// <summary>Descriptors live on the host side (the stand-in knows none): the write is kept and confirmed.</summary>
		public bool WriteDescriptor (BluetoothGattDescriptor descriptor)
		{
			if (!Connected)
				return false;
			Task.Run (() => callback?.OnDescriptorWrite (this, descriptor, GattStatus.Success));
			return true;
		}

		public bool ReadDescriptor (BluetoothGattDescriptor descriptor)
		{
			if (!Connected)
				return false;
			Task.Run (() => callback?.OnDescriptorRead (this, descriptor, GattStatus.Success));
			return true;
		}

		/// <summary>The link takes any MTU up to 517.</summary>
		public bool RequestMtu (int mtu)
		{
			if (!Connected)
				return false;
			Task.Run (() => callback?.OnMtuChanged (this, Math.Min (mtu, 517), GattStatus.Success));
			return true;
		}

		public bool RequestConnectionPriority (GattConnectionPriority connectionPriority) => Connected;
	}

	[Register ("android/bluetooth/BluetoothGattCallback", DoNotGenerateAcw = true)]
	public abstract partial class BluetoothGattCallback : Java.Lang.Object
	{
		protected BluetoothGattCallback ()
		{
		}

		protected BluetoothGattCallback (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public virtual void OnConnectionStateChange (BluetoothGatt gatt, [GeneratedEnum] GattStatus status, [GeneratedEnum] ProfileState newState)
		{
		}

		public virtual void OnServicesDiscovered (BluetoothGatt gatt, [GeneratedEnum] GattStatus status)
		{
		}

		public virtual void OnCharacteristicRead (BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status)
		{
		}

		public virtual void OnCharacteristicWrite (BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status)
		{
		}

		public virtual void OnCharacteristicChanged (BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
		{
		}

		public virtual void OnDescriptorRead (BluetoothGatt gatt, BluetoothGattDescriptor descriptor, [GeneratedEnum] GattStatus status)
		{
		}

		public virtual void OnDescriptorWrite (BluetoothGatt gatt, BluetoothGattDescriptor descriptor, [GeneratedEnum] GattStatus status)
		{
		}

		public virtual void OnMtuChanged (BluetoothGatt gatt, int mtu, [GeneratedEnum] GattStatus status)
		{
		}

		public virtual void OnReadRemoteRssi (BluetoothGatt gatt, int rssi, [GeneratedEnum] GattStatus status)
		{
		}
	}

	public enum GattStatus
	{
		Success = 0,
		ReadNotPermitted = 2,
		WriteNotPermitted = 3,
		InsufficientAuthentication = 5,
		RequestNotSupported = 6,
		InvalidOffset = 7,
		InvalidAttributeLength = 13,
		InsufficientEncryption = 15,
		ConnectionCongested = 143,
		Failure = 257,
	}

	public enum ProfileState
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 2,
		Disconnecting = 3,
	}

	public enum GattConnectionPriority
	{
		Balanced = 0,
		High = 1,
		LowPower = 2,
	}
}
