using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PDUnit
{
    /// <summary>
    /// Shows an exception's message to the user on the given page.
    /// </summary>
    public static class PageExtensions
    {
        public static async Task OutErrorAsync(this Page page, Exception exc)
        {
            // Title and button text go through Translate.
            await page.DisplayAlert(Translate.Get("Error"), exc.Message, Translate.Get("Ok"));
        }

        /// <summary>
        /// For callers that do not wait: the alert is shown on the main thread.
        /// </summary>
        public static void OutError(this Page page, Exception exc)
        {
            Device.BeginInvokeOnMainThread(async () => await page.OutErrorAsync(exc));
        }

        public static void OutError(this Exception exc, Page page)
        {
            page.OutError(exc);
        }

        /// <summary>
        /// True when the user answers Yes.
        /// </summary>
        public static Task<bool> AskUser(this Page page, string message)
        {
            return page.DisplayAlert(Translate.Get("Question"), message, Translate.Get("Yes"), Translate.Get("No"));
        }

        /// <summary>
        /// The press feedback of an icon button: the view shrinks to 0.8 and back in 150 ms; the
        /// animation runs on the owner under the given name, so a new press restarts it.
        /// </summary>
        public static void Animate(this VisualElement owner, View view, string name)
        {
            try
            {
                var a = new Animation();
                a.Add(0, 0.5, new Animation(v => view.Scale = v, 1, 0.8));
                a.Add(0.5, 1, new Animation(v => view.Scale = v, 0.8, 1));
                a.Commit(owner, name, 16, 150);
            }
            catch
            {
            }
        }
    }
}
