using RALVETRA.XamForms.Popup.Views;
using System;
using Xamarin.Forms;

namespace PDUnit.Views
{
    /// <summary>
    /// A popup over a page (015's PopupView) holding a view made for it (a comment, an upload's
    /// progress, task details); ContentHeightRequest is its height as a share of the page's.
    /// </summary>
    public class CommentPopup
    {
        private readonly ContentPage _page;
        private readonly Func<CommentPopup, View> _factory;
        private PopupView _popup;

        public CommentPopup(ContentPage page, Func<CommentPopup, View> factory)
        {
            _page = page;
            _factory = factory;
        }

        public double ContentHeightRequest { get; set; } = .5;

        public View Content { get; private set; }

        public bool IsOpen => _popup?.IsOpen == true;

        /// <summary>
        /// Makes the view once (the page calls this when it appears).
        /// </summary>
        public void Init()
        {
            if (_popup != null)
                return;
            Content = _factory(this);
            _popup = new PopupView { Body = Content };
        }

        public void BindAndShow(object bindingContext)
        {
            Init();
            Content.BindingContext = bindingContext;
            if (_page.Height > 0)
                Content.HeightRequest = _page.Height * ContentHeightRequest;
            _popup.ShowPopup(_page);
        }

        public void HidePopup()
        {
            _popup?.HidePopup();
        }
    }
}
