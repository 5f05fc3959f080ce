using Xamarin.Forms;

namespace PDUnit
{
    /// <summary>
    /// Reaches the platform's ICloseApplication: the activity's no-history flag is turned off while
    /// another app (camera, gallery, file picker) is in front, so the app is not closed meanwhile.
    /// </summary>
    public static class CloseManager
    {
        private static ICloseApplication Service
        {
            get
            {
                try
                {
                    return DependencyService.Get<ICloseApplication>();
                }
                catch
                {
                    return null;
                }
            }
        }

        public static void SetNoHistoryEnabled(bool value) => Service?.SetNoHistoryEnabled(value);
    }
}
