// Stands in for the Android device and its system: `dotnet run --project stubs/AndroidHost -- PDUnit|BLE|<assembly>
// [--action A] [--data URI] [--extra NAME=VALUE]... [--flag NewTask]...` loads the app's Android head, starts its
// launcher activity ([Activity(MainLauncher = true)]) with that intent and runs the main looper. The current page is printed as text after each command; commands come from stdin:
//   tap TEXT          press the button, toolbar item, tab, list item, cell or dialog button showing TEXT
//                     (tap #N TEXT: the N-th of those showing TEXT, toolbar first)
//   hold TEXT         long-press the view showing TEXT that has a long-press effect (its attached Command runs)
//   type FIELD TEXT   put TEXT into the entry whose placeholder or AutomationId is FIELD ("quoted" if it has spaces)
//                     (FIELD #N: the N-th entry or editor on the page)
//   pick FIELD VALUE  choose VALUE in the picker whose title or AutomationId is FIELD (or #N)
//   back              the device's back button
//   broadcast ACTION [NAME=VALUE]...   send a broadcast (to registered and manifest receivers)
//   show              print the page again
//   quit              finish every activity and stop
// Settings: the environment variables of stubs/Android (HostSettings.cs); by default each app keeps its data
// under <local app data>/AndroidHost/<app> and reads its assets from Assets/<head assembly> beside the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Environment = System.Environment;

namespace AndroidHost
{
	static class Program
	{
		/// <summary>The apps' short names and the assemblies of their Android heads.</summary>
		static readonly Dictionary<string, string> heads = new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase) {
			["PDUnit"] = "PDUnit.Android",
			["BLE"] = "JalvaRel.BLE.Gui.Droid",
		};

		static int Main (string[] args)
		{
			if (args.Length < 1) {
				Console.Error.WriteLine ("usage: AndroidHost PDUnit|BLE|<head assembly name or path>");
				return 2;
			}
			var app = args[0];
			var assemblyName = heads.TryGetValue (app, out var name) ? name : app;
			var head = LoadHead (assemblyName);
			if (head == null) {
				Console.Error.WriteLine ($"The Android head '{assemblyName}' is not in this build yet: add a ProjectReference to it in stubs/AndroidHost/AndroidHost.csproj (or pass the path of its .dll).");
				return 3;
			}
			var launcher = ActivityManager.FindLauncher (head);
			if (launcher == null) {
				Console.Error.WriteLine ($"No activity in {head.GetName ().Name} is marked [Activity(MainLauncher = true)].");
				return 4;
			}
			Configure (heads.ContainsKey (app) ? app : head.GetName ().Name, head.GetName ().Name);

			Looper.PrepareMainLooper ();
			var printer = new PageText (Console.Out);
			var commands = new Commands (printer);
			var main = Looper.MainLooper;
			var handler = new Handler (main);
			ActivityManager.TopChanged += top => {
				if (top == null)
					main.Quit ();
			};
			handler.Post (() => {
				StartApplication (head);
				ActivityManager.Start (LaunchIntent (launcher, args.Skip (1).ToArray ()));
				commands.PrintSoon (handler);
			});
			var input = new Thread (() => {
				string line;
				while ((line = Console.In.ReadLine ()) != null) {
					var text = line;
					using (var done = new ManualResetEventSlim ()) {
						handler.Post (() => {
							try {
								if (!commands.Execute (text)) {
									ActivityManager.FinishAll ();
									main.Quit ();
								} else
									commands.PrintSoon (handler);
							} finally {
								done.Set ();
							}
						});
						done.Wait ();
					}
				}
				handler.Post (() => {
					ActivityManager.FinishAll ();
					main.Quit ();
				});
			}) { IsBackground = true };
			input.Start ();
			Looper.Loop ();
			return 0;
		}

		/// <summary>The launcher's intent: MAIN unless the options say otherwise.</summary>
		static Intent LaunchIntent (Type launcher, string[] options)
		{
			var intent = new Intent (Android.App.Application.Context, launcher) { Action = Intent.ActionMain };
			for (int i = 0; i + 1 < options.Length; i += 2) {
				var value = options[i + 1];
				switch (options[i]) {
				case "--action": intent.Action = value; break;
				case "--data": intent.Data = Android.Net.Uri.Parse (value.Contains (':') ? value : new Uri (Path.GetFullPath (value)).AbsoluteUri); break;
				case "--extra":
					var pair = value.Split ('=', 2);
					intent.PutExtra (pair[0], pair.Length > 1 ? pair[1] : "");
					break;
				case "--flag": intent.AddFlags (Enum.Parse<ActivityFlags> (value, true)); break;
				default: Console.Error.WriteLine ("[host] unknown option " + options[i]); break;
				}
			}
			return intent;
		}

		/// <summary>The head by assembly name (from the host's references) or by the path of its .dll.</summary>
		static Assembly LoadHead (string nameOrPath)
		{
			try {
				if (nameOrPath.EndsWith (".dll", StringComparison.OrdinalIgnoreCase))
					return File.Exists (nameOrPath) ? Assembly.LoadFrom (Path.GetFullPath (nameOrPath)) : null;
				return Assembly.Load (new AssemblyName (nameOrPath));
			} catch (FileNotFoundException) {
				return null;
			}
		}

		/// <summary>Gives each app its own data folder and its head's assets, unless the settings name others.</summary>
		static void Configure (string app, string headName)
		{
			if (string.IsNullOrEmpty (Environment.GetEnvironmentVariable ("ANDROID_STUB_DATA")))
				Environment.SetEnvironmentVariable ("ANDROID_STUB_DATA", Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "AndroidHost", app));
			if (string.IsNullOrEmpty (Environment.GetEnvironmentVariable ("ANDROID_STUB_ASSETS"))) {
				var own = Path.Combine (AppContext.BaseDirectory, "Assets", headName);
				Environment.SetEnvironmentVariable ("ANDROID_STUB_ASSETS", Directory.Exists (own) ? own : Path.Combine (AppContext.BaseDirectory, "Assets"));
			}
			var data = Environment.GetEnvironmentVariable ("ANDROID_STUB_DATA");
			Directory.CreateDirectory (data);
			Xamarin.Essentials.FileSystem.Root = data;
			// as on Android, the Personal (MyDocuments) folder is the app's files folder
			Environment.SetEnvironmentVariable ("XDG_DOCUMENTS_DIR", Directory.CreateDirectory (Path.Combine (data, "files")).FullName);
		}

		/// <summary>Creates the head's Application subclass, if it has one, and runs its OnCreate.</summary>
		static void StartApplication (Assembly head)
		{
			var type = head.GetTypes ().FirstOrDefault (t => typeof (Android.App.Application).IsAssignableFrom (t) && !t.IsAbstract);
			if (type == null)
				return;
			var application = type.GetConstructor (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? (Android.App.Application) Activator.CreateInstance (type, true)
				: (Android.App.Application) Activator.CreateInstance (type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
					new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }, null);
			application.OnCreate ();
		}
	}
}
