// Stands in for Mono.Android's Android.Content.Context (android.content.Context): the app's storage, assets,
// broadcasts and activity start, kept on the host (see HostSettings). System services: ContextWrapper.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Content
{
	[Register ("android/content/Context", DoNotGenerateAcw = true)]
	public partial class Context
	{
		public const string VibratorService = "vibrator";
		public const string UsbService = "usb";
		public const string StorageService = "storage";
		public const string BluetoothService = "bluetooth";

		static readonly List<(BroadcastReceiver receiver, IntentFilter filter)> receivers = new List<(BroadcastReceiver, IntentFilter)> ();
		static readonly Resources resources = new Resources ();

		public Context ()
		{
		}

		protected Context (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public virtual AssetManager Assets => AssetManager.Instance;

		public virtual Resources Resources => resources;

		public virtual ContentResolver ContentResolver => ContentResolver.Instance;

		public virtual string PackageName => AppDomain.CurrentDomain.FriendlyName;

		public virtual Java.IO.File FilesDir => new Java.IO.File (HostSettings.DataPath ("files"));

		public virtual Java.IO.File GetExternalFilesDir (string type)
		{
			return new Java.IO.File (HostSettings.DataPath (Path.Combine ("external", "Android", "data", PackageName, "files", type ?? "")));
		}

		public virtual Stream OpenFileOutput (string name, FileCreationMode mode)
		{
			var path = Path.Combine (FilesDir.AbsolutePath, name);
			return new FileStream (path, mode == FileCreationMode.Append ? FileMode.Append : FileMode.Create, FileAccess.Write);
		}

		public virtual Stream OpenFileInput (string name)
		{
			return System.IO.File.OpenRead (Path.Combine (FilesDir.AbsolutePath, name));
		}

		public virtual Permission CheckSelfPermission (string permission) => Permission.Granted;

		public virtual Intent RegisterReceiver (BroadcastReceiver receiver, IntentFilter filter)
		{
			lock (receivers)
				receivers.Add ((receiver, filter));
			return null;
		}

		public virtual void UnregisterReceiver (BroadcastReceiver receiver)
		{
			lock (receivers)
				receivers.RemoveAll (r => r.receiver == receiver);
		}

		/// <summary>
		/// Delivers the intent to every registered receiver whose filter names its action, and to a new instance of
		/// each receiver class whose [IntentFilter] names it (the manifest's receivers).
		/// </summary>
		public virtual void SendBroadcast (Intent intent)
		{
			List<BroadcastReceiver> targets;
			lock (receivers)
				targets = receivers.FindAll (r => r.filter.HasAction (intent.Action)).ConvertAll (r => r.receiver);
			targets.AddRange (ManifestReceivers (intent.Action));
			foreach (var receiver in targets)
				Android.OS.Looper.MainLooper.Post (() => receiver.OnReceive (this, intent));
		}

		static IEnumerable<BroadcastReceiver> ManifestReceivers (string action)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
				if (assembly.IsDynamic)
					continue;
				Type[] types;
				try {
					types = assembly.GetTypes ();
				} catch (ReflectionTypeLoadException e) {
					types = Array.FindAll (e.Types, t => t != null);
				}
				foreach (var type in types) {
					if (type.IsAbstract || !typeof (BroadcastReceiver).IsAssignableFrom (type))
						continue;
					var receiver = type.GetCustomAttribute<BroadcastReceiverAttribute> ();
					if (receiver == null)
						continue;
					if (type.GetCustomAttributes<Android.App.IntentFilterAttribute> ().Any (f => f.Actions?.Contains (action) == true))
						yield return (BroadcastReceiver) Activator.CreateInstance (type);
				}
			}
		}

		public virtual void StartActivity (Intent intent)
		{
			Android.App.ActivityManager.Start (intent);
		}
	}

	public enum FileCreationMode
	{
		Private = 0,
		WorldReadable = 1,
		WorldWriteable = 2,
		Append = 32768,
	}
}
