using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// Vibrates on new sensor data when the user has switched it on (off at start).
    /// </summary>
    public class VibrationService
    {
        public static VibrationService Service { get; } = new VibrationService();

        public bool IsEnabled { get; set; }

        public void Vibrate(int milliseconds)
        {
            if (IsEnabled)
                DependencyService.Get<IVibration>()?.Vibrate(milliseconds);
        }
    }
}
