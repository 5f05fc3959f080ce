using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// The side menu. It shows one view at a time: the about view by default, or the menu of the
    /// page in front (file browser, tasks), each bound to the object given to SetView.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        public MenuPage()
        {
            InitializeComponent();
        }

        public View View => container.Content;

        /// <summary>
        /// Replaces the menu's view with a new TView bound to bindingContext; the old view is
        /// disposed when it can be. A TView already shown for bindingContext stays. Does nothing
        /// while the main page is not shown.
        /// </summary>
        public static TView SetView<TView>(object bindingContext) where TView : View, new()
        {
            var menu = MainPage.GetMainPage()?.Menu;
            if (menu == null)
                return null;
            if (menu.container.Content is TView shown && shown.BindingContext == bindingContext)
                return shown;

            (menu.container.Content as IDisposable)?.Dispose();

            var view = new TView { BindingContext = bindingContext };
            if (view is AboutPage about)
                about.Page = menu;
            menu.container.Content = view;
            return view;
        }
    }
}
