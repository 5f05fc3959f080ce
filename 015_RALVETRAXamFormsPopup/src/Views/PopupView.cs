using Xamarin.Forms;

namespace RALVETRA.XamForms.Popup.Views
{
    /// <summary>
    /// A popup over a ContentPage: a dimmed backdrop that takes the page's taps, and a framed body
    /// in the middle holding Body.
    /// </summary>
    public class PopupView : ContentView
    {
        private readonly ContentView body = new ContentView();
        private PopupPageInitializer host;

        public PopupView()
        {
            var backdrop = new BoxView { Color = Color.Black, Opacity = 0.4 };
            var border = new Frame
            {
                Content = body,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Content = new Grid { Children = { backdrop, border } };
        }

        public View Body
        {
            get => body.Content;
            set => body.Content = value;
        }

        public bool IsOpen => host != null;

        public void ShowPopup(ContentPage page)
        {
            host = PopupPageInitializer.GetPopUpInitializer(page, null, true);
            host.Show(this);
        }

        public void HidePopup()
        {
            host?.Hide(this);
            host = null;
        }
    }
}
