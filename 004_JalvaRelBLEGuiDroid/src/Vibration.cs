/*
 * Runs a one-shot vibration on a background task. A lock on the shared system vibrator keeps calls
 * from overlapping.
 */
using Android.App;
using Android.OS;
using Android.Widget;

namespace JalvaRel.BLE.Gui.Droid
{
    public class Vibration: IVibration
    {
        protected Vibrator _vibrator;

        public Vibration()
        {
            _vibrator = (Vibrator)Android.App.Application.Context.GetSystemService(Android.Content.Context.VibratorService);
        }

        /// <summary>
        /// Вибрация
        /// </summary>
        /// <param name="milliseconds"></param>
        public void Vibrate(int milliseconds)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                lock (_vibrator)
                {
                    try
                    {
                            // The amplitude 10 is on Android's 1–255 scale. Any exception,
                            // including on platforms without VibrationEffect, is ignored.
                            _vibrator.Vibrate(VibrationEffect.CreateOneShot(milliseconds, 10));
                    }
                    catch
                    {

                    }
                }
            });
        }
    }


}
