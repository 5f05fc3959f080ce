/*
 * Page extension helpers: alerts with translated titles and buttons, and a navigation helper that
 * returns to an earlier page in the stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JalvaRel.Vibration.Client
{
    public static class PageExtensions
    {
        public static async Task OutErrorAsync(this Page page, Exception exc)
        {
            await page.DisplayAlert(Translate.Get("Error"), exc.Message, Translate.Get("Ok"));
        }
        public static async Task OutInfo(this Page page, string text)
        {
            await page.DisplayAlert(Translate.Get("Info"), text, Translate.Get("Ok"));
        }
        /// <summary>
        /// Resolves to true when the user picks the translated Yes button.
        /// </summary>
        public static async Task<bool> OutQuestion(this Page page, string message)
        {
            return await page.DisplayAlert(Translate.Get("Question"), message, Translate.Get("Yes"), Translate.Get("No"));
        }
        /// <summary>
        /// The reversed stack puts the top page first; nothing happens if the destination is
        /// already on top. Pages between the top and the destination are removed silently, then the
        /// top is popped with PopAsync. For stack [Main, A, B, C] with destination A, B is removed
        /// and C popped, leaving A shown.
        /// </summary>
        public static async Task PopToPage(this Page cuttent, Page destination)
        {
            if (destination == null)
                return;
            var pages = cuttent.Navigation.NavigationStack.ToList();
            pages.Reverse();
            if (pages.Count > 0 && pages[0] == destination)
                return;
            pages.RemoveAt(0);
            var toRemove = new System.Collections.Generic.List<Page>();
            foreach (Page page in pages)
            {
                if (page == destination)
                {
                    break;
                }
                toRemove.Add(page);
            }
            foreach (Page rvPage in toRemove)
            {
                cuttent.Navigation.RemovePage(rvPage);
            }
            await cuttent.Navigation.PopAsync();
        }
    }
}
