using Xamarin.Forms.Platform.Android;

namespace YaseaPlugin.Android
{
    public class YaseaPluginManager
    {
        /// <summary>
        /// Holds the activity given to Init; stays null until Init is called.
        /// </summary>
        public static FormsAppCompatActivity Instance { get; private set; }
        public static void Init(FormsAppCompatActivity activity)
        {
            Instance = activity;
            Xamarin.Forms.DependencyService.Register<IStreamingViewController, StreamingViewController>();
        }
    }
}
