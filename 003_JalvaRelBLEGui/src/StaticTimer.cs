/*
 * Wraps a System.Timers.Timer and forwards each Elapsed event as a Tick event raised on the
 * Xamarin.Forms main thread, so handlers can update the UI. Check must be called after Tick
 * subscribers change, since it starts the timer only while Tick has handlers and stops it
 * otherwise. Default is a shared 1000 ms instance.
 */
using System;

namespace JalvaRel.BLE.Gui
{
    public class StaticTimer : IDisposable
    {
        public StaticTimer(int interval = 1000)
        {
            Timer = new System.Timers.Timer(interval);
            Timer.Elapsed += Timer_Elapsed;
        }
        public System.Timers.Timer Timer { get; } = new System.Timers.Timer(1000);
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    Tick?.Invoke(this, new EventArgs());
                });
            }
            catch { }
        }
        public event EventHandler Tick;
        public void Check()
        {
            lock (Timer)
            {
                // The lock stops two concurrent Check calls from interleaving the Start and Stop
                // decision.
                if (Tick != null) Timer.Start();
                else Timer.Stop();
            }
        }
        public static StaticTimer Default { get; } = new StaticTimer(1000);
        public void Dispose()
        {
            Timer.Elapsed -= Timer_Elapsed;
            Timer.Dispose();
        } 
    }
}
