/*
 * Launcher activity that picks up an XML "task" extra from its intent for TasksPage, then opens
 * MainActivity whenever it resumes. The first launch (OnCreate) and later deliveries (OnNewIntent)
 * go through the same check, so the payload is stored before control moves on.
 */
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

using PDUnit.Views;

namespace PDUnit.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@drawable/icondr",
        ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.SplashDR",
        MainLauncher = true, NoHistory = true)]
    public class SplashScreen : Activity
    {
        private static bool FirstTime { get; set; }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            CheckShandongIntent(Intent);
        }

        public static void CheckShandongIntent(Intent? intent)
        {
            try
            {
                if (intent is null)
                    return;

                // A missing extra gives null, which leaves PendingXml as it was.
                string? xmlContent = intent.GetStringExtra("task");

                if (xmlContent != null)
                {
                    // The payload is kept only when the intent starts or clears a task. For
                    // example, an intent with NewTask set stores the bytes, while one with neither
                    // flag is ignored.
                    if ((intent.Flags & ActivityFlags.ClearTask) != 0
                        || (intent.Flags & ActivityFlags.NewTask) != 0)
                        TasksPage.PendingXml = Encoding.UTF8.GetBytes(xmlContent);
                }
            }
            catch { }
        }

        protected override void OnNewIntent(Intent? intent)
        {
            CheckShandongIntent(intent);

            base.OnNewIntent(intent);
        }

        protected override void OnResume()
        {
            // This runs on every resume, so each return here opens MainActivity again. NoHistory
            // keeps this screen out of the back stack.
            StartActivity(new Intent(Android.App.Application.Context, typeof(MainActivity)));

            base.OnResume();
        }
    }
}
