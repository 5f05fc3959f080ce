/*
 * Shows one Android alert dialog at a time for the shared alert interface. ShowAlert closes the
 * dialog it showed last, builds a new one on the static Main activity, wraps it in CustomAlert and
 * keeps that wrapper in CurrentAlert. The positive button and Dismiss both go through
 * CustomAlert.Dispose, which closes the dialog and drops it. Main must be assigned before the
 * first ShowAlert call because it is the dialog's context.
 */
using System;
using Android.App;
using Android.Content;

namespace PDUnit.Droid
{
    public class AlertTools : ICustomAlertManager
    {
        internal CustomAlert CurrentAlert { get; private set; }

        public void Dismiss()
        {
            CurrentAlert?.Dispose();
        }

        public static MainActivity Main { get; set; }

        public ICustomAlert ShowAlert(string title, string message, string positiveButton)
        {
            try
            {
                // Only the latest dialog is tracked, so the previous one is closed before it is
                // replaced.
                CurrentAlert?.Dispose();

                AlertDialog.Builder alert = new AlertDialog.Builder(Main);

                alert.SetTitle(title);
                alert.SetMessage(message);
                alert.SetCancelable(true);
                alert.SetPositiveButton(positiveButton, (senderAlert, args) =>
                {
                    CurrentAlert?.Dispose();
                });

                CurrentAlert = new CustomAlert(alert.Create()); 
                CurrentAlert.CurrentAlert.Show();
                return CurrentAlert;
            }
            catch (Exception ex)
            {
                // Any failure while building or showing the dialog is written to the console and
                // null is returned, so callers must allow for a null alert.
                System.Console.WriteLine(ex.StackTrace);
                return null;
            }
        }

    }

    internal class CustomAlert : ICustomAlert, IDisposable
    {
        public CustomAlert(AlertDialog alert)
        {
            CurrentAlert = alert;
        }

        public AlertDialog CurrentAlert 
        {
            get;
            private set;
        }

        public void Dismiss()
        {
            // Dismiss can run more than once. The null-conditional calls skip a dialog that is
            // already cleared, errors are swallowed, and the finally block clears the reference
            // even if closing failed.
            try
            {
                CurrentAlert?.Dismiss();
                CurrentAlert?.Dispose();
            }
            catch 
            {
            }
            finally
            {
                CurrentAlert = null;
            }
        }

        public void Dispose() => Dismiss();
    }
}
