/*
 * Looks up the platform IStreamingViewController once, on first use, through DependencyService,
 * and shares it across all views.
 */
using Xamarin.Forms;

namespace YaseaPlugin
{
    static internal class StreamingViewController
    {
        static StreamingViewController()
        {
            Instance = DependencyService.Get<IStreamingViewController>();
        }

        public static IStreamingViewController Instance { get; private set; }
    }
}
