/*
 * Closes the app by finishing the static Main activity together with the activities below it in
 * its task, and toggles Main's watcher. Both calls do nothing while Main is unset.
 */
using Android.App;


namespace PDUnit.Droid
{
    public class CloseApplication : ICloseApplication
    {
        public static MainActivity Main { get; set; }

        public void Close()
        {
            Main?.FinishAffinity();
        }

        public void SetNoHistoryEnabled(bool value)
        {
            if (Main != null)
                Main.Watcher.IsEnabled = value;
        }
    }
}
