namespace JalvaRel.BLE.Gui
{
    public static class StringExtensions
    {
        /// <summary>
        /// The text as the app shows it: its translation when it is a resource key, else itself.
        /// </summary>
        public static string Get(this string text) => Translate.Get(text);
    }
}
