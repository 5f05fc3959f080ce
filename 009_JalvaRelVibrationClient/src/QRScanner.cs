/*
 * Resolves the platform IQRScanner implementation through DependencyService.
 */
using Xamarin.Forms;

namespace JalvaRel.Vibration.Client
{
    public static class QRScanner
    {
        public static IQRScanner GetScanner()
        {
            return DependencyService.Get<IQRScanner>();
        }
    }
}
