/*
 * Plays a one-shot vibration of the requested length on a background task, using the vibrator
 * service fetched once in the constructor.
 */
using System.Threading.Tasks;

using Android.Content;
using Android.OS;

namespace PDUnit.Droid
{
    public class Vibration : IVibration
    {
        protected Vibrator _vibrator;

        public Vibration()
        {
            _vibrator = (Vibrator)Android.App.Application.Context
                .GetSystemService(Context.VibratorService);
        }

        public void Vibrate(int milliseconds)
        {
            // Vibrate returns at once, and the lock makes concurrent calls take turns on the
            // shared vibrator.
            Task.Run(() =>
            {
                lock (_vibrator)
                {
                    try
                    {
                        // The amplitude is fixed at 10 on the platform's 1 to 255 scale.
                        _vibrator.Vibrate(VibrationEffect.CreateOneShot(milliseconds, 10));
                    }
                    catch
                    { }
                }
            });
        }
    }
}
