using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("PDUnit")]
[assembly: ExportEffect(typeof(PDUnit.Droid.AndroidLongPressedEffect), "LongPressedEffect")]
[assembly: ExportRenderer(typeof(PDUnit.CustomWebView), typeof(PDUnit.Droid.ZoomableWebViewRenderer))]

namespace PDUnit.Droid
{
    /// <summary>
    /// The Forms activity SplashScreen starts: initialises Forms, hands itself to the platform
    /// services that need the activity, registers them and loads the app.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@drawable/icondr", Theme = "@style/MainTheme",
        MainLauncher = false, LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Request code of the storage-volume access asked for by FileSystemHelper.
        /// </summary>
        public const int CardAccessRequestCode = 4010;

        /// <summary>
        /// Request code of the USB permission asked for by FileSystemHelper.
        /// </summary>
        public const int UsbPermissionRequestCode = 4011;

        /// <summary>
        /// The request code of the last answered request; FileSystemHelper sets -1 and waits for
        /// its code.
        /// </summary>
        public int ResultCode { get; set; } = -1;

        public NoHistoryWatcher Watcher { get; } = new NoHistoryWatcher();

        /// <summary>
        /// Looks for a newer application package when the app starts.
        /// </summary>
        public ApplicationUpdater Updater { get; } = new ApplicationUpdater();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Forms.Init(this, savedInstanceState);

            FileSystemHelper.Main = this;
            AlertTools.Main = this;
            CloseApplication.Main = this;
            BLETemplateManager.MainActivity = this;

            AndroidLongPressedEffect.Initialize();

            DependencyService.Register<IFileSystemHelper, FileSystemHelper>();
            DependencyService.Register<ILocalize, Localize>();
            DependencyService.Register<ICloseApplication, CloseApplication>();
            DependencyService.Register<ICustomAlertManager, AlertTools>();
            DependencyService.Register<IAudioService, AndroidAudioService>();
            DependencyService.Register<IVibration, Vibration>();
            DependencyService.Register<JalvaRel.BLE.Standard.IBluetoothConnection, BluetoothConnection>();

            App.Broadcast = new TaskBroadcastReceiver();

            LoadApplication(new App());

            Updater.StartCheck();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // the volume the user granted holds the task storage FileSystemHelper waits for
            if (requestCode == CardAccessRequestCode && resultCode == Android.App.Result.Ok)
                FileSystemHelper.DFile = new DFileTools(data.Data, FileSystemHelper.DFileRoot);
            if (requestCode == CardAccessRequestCode || requestCode == UsbPermissionRequestCode)
                ResultCode = requestCode;
        }

        protected override void OnStop()
        {
            base.OnStop();

            if (Watcher.IsEnabled && !IsFinishing)
                Finish();
        }
    }
}
