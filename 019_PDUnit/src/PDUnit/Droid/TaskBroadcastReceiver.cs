/*
 * Receives the CREATTASK broadcast, hands its FILEPATH extra to TasksPage and rebuilds the app's
 * main page. Send goes the other way, packing string pairs into a broadcast that is sent through
 * the application context.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;

using PDUnit.Views;

using Xamarin.Forms;

namespace PDUnit.Droid
{
    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new[] { "com.melretra.ddjc.CREATTASK" })]
    public class TaskBroadcastReceiver : BroadcastReceiver, IBroadcast
    {
        public TaskBroadcastReceiver()
        { }

        public override void OnReceive(Context? context, Intent? intent)
        {
            try
            {
                if (intent.Action == "com.melretra.ddjc.CREATTASK")
                {
                    string uri = intent.Extras.GetString("FILEPATH");

                    // An empty or missing path ends here, so FilePath and the main page stay
                    // unchanged.
                    if (string.IsNullOrEmpty(uri))
                        return;

                    TasksPage.FilePath = uri;

                    // The reset only happens when the current Forms application is App; the path
                    // is stored either way.
                    if (Xamarin.Forms.Application.Current is App app)
                        app.ResetMainPage();
                }
            }
            catch { }
        }

        // Each dictionary entry becomes one string extra on an intent carrying the given action.
        public void Send(string action, Dictionary<string, string> extras)
        {
            Intent intent = new Intent(action);

            foreach (KeyValuePair<string, string> extra in extras)
                intent.PutExtra(extra.Key, extra.Value);

            Android.App.Application.Context.SendBroadcast(intent);
        }
    }
}
