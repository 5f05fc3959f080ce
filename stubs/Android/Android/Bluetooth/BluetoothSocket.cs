// Stands in for Mono.Android's Android.Bluetooth.BluetoothSocket (classic RFCOMM / SPP). Connect opens a TCP
// connection to 127.0.0.1 on the device's port in ANDROID_STUB_BT_PORT, where a device stand-in answers; the bytes
// pass through unchanged. The setting is a port for every device ("7001"), optionally followed by ports of single
// device addresses ("7001;00:11:22:33:44:77=7002"). Without a port, or when nothing listens, Connect fails as on
// Android.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Android.Runtime;
using Java.Util;

namespace Android.Bluetooth
{
	[Register ("android/bluetooth/BluetoothSocket", DoNotGenerateAcw = true)]
	public sealed partial class BluetoothSocket : Java.Lang.Object
	{
		TcpClient client;
		NetworkStream stream;

		internal BluetoothSocket (BluetoothDevice device, UUID uuid)
		{
			RemoteDevice = device;
			Uuid = uuid;
		}

		public BluetoothDevice RemoteDevice { get; }

		internal UUID Uuid { get; }

		public bool IsConnected => client?.Connected == true;

		public Stream InputStream => stream ?? throw new Java.IO.IOException ("socket not connected");

		public Stream OutputStream => stream ?? throw new Java.IO.IOException ("socket not connected");

		public void Connect ()
		{
			var port = 0;
			foreach (var entry in (Environment.GetEnvironmentVariable ("ANDROID_STUB_BT_PORT") ?? "").Split (';').Select (e => e.Split ('=')))
				// the device's own entry wins over the port for every device
				if (entry.Length == 1 ? port == 0 : string.Equals (entry [0].Trim (), RemoteDevice.Address, StringComparison.OrdinalIgnoreCase))
					port = int.TryParse (entry [entry.Length - 1], out var p) ? p : port;
			if (port <= 0)
				throw new Java.IO.IOException ("read failed, socket might closed or timeout (no ANDROID_STUB_BT_PORT)");
			try {
				client = new TcpClient ();
				client.Connect (IPAddress.Loopback, port);
				client.NoDelay = true;
				stream = client.GetStream ();
			} catch (SocketException e) {
				client?.Dispose ();
				client = null;
				throw new Java.IO.IOException ("read failed, socket might closed or timeout: " + e.Message);
			}
		}

		public Task ConnectAsync () => Task.Run (Connect);

		public void Close ()
		{
			stream?.Dispose ();
			client?.Dispose ();
			stream = null;
			client = null;
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				Close ();
			base.Dispose (disposing);
		}
	}
}
