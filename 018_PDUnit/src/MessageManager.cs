using Xamarin.Forms;

namespace PDUnit
{
    /// <summary>
    /// Toast messages through the platform's IMessage; nothing is shown when none is registered.
    /// </summary>
    public static class MessageManager
    {
        public static void ShortAlert(string message) => DependencyService.Get<IMessage>()?.ShortAlert(message);

        public static void LongAlert(string message) => DependencyService.Get<IMessage>()?.LongAlert(message);
    }
}
