using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using GattDevices;
using JalvaRel.BLE.Gui;
using JalvaRel.BLE.Gui.Droid;

namespace EmbeddedRobotics.Tests.BleGuiDroid
{
    /// <summary>
    /// Starts the BLE app's Android head as the launcher does (stubs/Android's ActivityManager), with its data in a
    /// temporary folder, its assets beside the tests, an advertisement file and the GATT device stand-in; afterwards
    /// finishes it and gives back the settings and the app's process-wide state found before (BleAppState).
    /// </summary>
    public sealed class BleDroidHost : IDisposable
    {
        static readonly string[] Settings = { "ANDROID_STUB_DATA", "ANDROID_STUB_ASSETS", "ANDROID_STUB_BLE_ADS", "ANDROID_STUB_GATT_PORT" };
        readonly string[] _settings = Array.ConvertAll(Settings, Environment.GetEnvironmentVariable);
        readonly EmbeddedRobotics.Tests.BleGui.BleAppState _state = new EmbeddedRobotics.Tests.BleGui.BleAppState();

        public BleDroidHost()
        {
            DataRoot = Directory.CreateTempSubdirectory("bledroid").FullName;
            AdsFile = Path.Combine(DataRoot, "ads.txt");
            File.WriteAllText(AdsFile, "");
            Devices = new GattDeviceServer();
            var values = new[] { DataRoot, Path.Combine(AppContext.BaseDirectory, "Assets", "JalvaRel.BLE.Gui.Droid"), AdsFile, Devices.Port.ToString() };
            for (int i = 0; i < Settings.Length; i++)
                Environment.SetEnvironmentVariable(Settings[i], values[i]);
            Xamarin.Essentials.FileSystem.Root = DataRoot;
            // The head's [assembly: Dependency] services, as Xamarin.Forms finds them when the head is the app; other
            // apps' tests in this process may have started Forms first or registered their own for these interfaces.
            var register = typeof(Xamarin.Forms.DependencyService).GetMethod("Register", 2, Type.EmptyTypes);
            foreach (var a in typeof(MainActivity).Assembly.GetCustomAttributesData().Where(a => a.AttributeType == typeof(Xamarin.Forms.DependencyAttribute)))
            {
                var type = (Type)a.ConstructorArguments[0].Value;
                foreach (var service in type.GetInterfaces().Where(i => i != typeof(IDisposable)))
                    register.MakeGenericMethod(service, type).Invoke(null, null);
            }
            var launcher = ActivityManager.FindLauncher(typeof(MainActivity).Assembly);
            Activity = (MainActivity)ActivityManager.Start(new Intent(Application.Context, launcher) { Action = Intent.ActionMain });
            // What Android's page renderer does once the page is shown (stubs/Android has no page renderer).
            ((Xamarin.Forms.IPageController)Activity.FormsApplication.MainPage).SendAppearing();
        }

        public MainActivity Activity { get; }
        public GattDeviceServer Devices { get; }
        public string AdsFile { get; }
        public string DataRoot { get; }

        /// <summary>Waits (up to 5 s) until the condition holds.</summary>
        public static async Task Until(Func<bool> condition)
        {
            for (int i = 0; i < 250 && !condition(); i++)
                await Task.Delay(20);
            if (!condition())
                throw new TimeoutException();
        }

        public void Dispose()
        {
            ActivityManager.Finish(Activity);
            Devices.Dispose();
            _state.Dispose();
            try { Directory.Delete(DataRoot, true); } catch { }
            for (int i = 0; i < Settings.Length; i++)
                Environment.SetEnvironmentVariable(Settings[i], _settings[i]);
        }
    }
}
