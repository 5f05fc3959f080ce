using RALVETRA.XamForms.Popup;
using RALVETRA.XamForms.Popup.Views;
using Xamarin.Forms;
using Xunit;

namespace EmbeddedRobotics.Tests.Popup
{
    public class PopupTests
    {
        [Fact]
        public void PopupShowsOverPageAndCloses()
        {
            Headless.Init();
            var label = new Label { Text = "page" };
            var initializer = new PopUpInitializer();
            var stack = new StackLayout { Children = { label } };
            var page = new ContentPage { Content = stack };
            stack.Children.Add(initializer);
            Assert.True(initializer.Initialized);
            page.SendAppearing();

            var grid = Assert.IsType<Grid>(page.Content);
            var layout = Assert.IsType<AbsoluteTopLayout>(grid.Children[1]);
            Assert.False(layout.IsVisible);

            var popup = new PopupView { Body = new Label { Text = "popup" } };
            popup.ShowPopup(page);
            Assert.True(popup.IsOpen);
            Assert.True(layout.IsVisible);
            Assert.Same(layout, grid.Children[grid.Children.Count - 1]);
            Assert.Same(popup, layout.Children[0]);

            popup.HidePopup();
            Assert.False(popup.IsOpen);
            Assert.Empty(layout.Children);
            Assert.False(layout.IsVisible);
            Assert.Same(page, label.FindParent<ContentPage>());
        }
    }
}
