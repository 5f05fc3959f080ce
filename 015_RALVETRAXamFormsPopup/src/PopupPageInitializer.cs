using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace RALVETRA.XamForms.Popup
{
    /// <summary>
    /// One per ContentPage: lays an AbsoluteTopLayout over the page's content, in which popups
    /// are shown above the page.
    /// </summary>
    public class PopupPageInitializer
    {
        private static readonly ConditionalWeakTable<ContentPage, PopupPageInitializer> Initializers =
            new ConditionalWeakTable<ContentPage, PopupPageInitializer>();

        private PopupPageInitializer(ContentPage page, AbsoluteTopLayout layout, bool lateInit)
        {
            Page = page;
            Layout = layout ?? new AbsoluteTopLayout();
            // Without late init the overlay is laid in when the page appears.
            if (!lateInit)
            {
                Page.Appearing += (s, e) => LateInit();
            }
        }

        public ContentPage Page { get; }

        public AbsoluteTopLayout Layout { get; }

        public bool Initialized { get; private set; }

        /// <summary>
        /// Returns the page's initializer, made on first call; layout null gives a new AbsoluteTopLayout.
        /// </summary>
        public static PopupPageInitializer GetPopUpInitializer(ContentPage page, AbsoluteTopLayout layout, bool lateInit)
        {
            if (page == null)
            {
                throw new PopUpNotInitializedException();
            }

            return Initializers.GetValue(page, p => new PopupPageInitializer(p, layout, lateInit));
        }

        /// <summary>
        /// Puts the page's content and the (hidden) overlay layout into one grid, once.
        /// </summary>
        public void LateInit()
        {
            if (Initialized)
            {
                return;
            }

            var grid = new Grid();
            var content = Page.Content;
            Page.Content = grid;
            if (content != null)
            {
                grid.Children.Add(content);
            }

            Layout.IsVisible = false;
            grid.Children.Add(Layout);
            Layout.BringToFrontHandler = () => grid.RaiseChild(Layout);
            Initialized = true;
        }

        public void Show(View popup)
        {
            LateInit();
            if (!Layout.Children.Contains(popup))
            {
                Layout.Children.Add(popup, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            }

            Layout.IsVisible = true;
            Layout.BringToFront();
        }

        public void Hide(View popup)
        {
            Layout.Children.Remove(popup);
            Layout.IsVisible = Layout.Children.Count > 0;
        }
    }
}
