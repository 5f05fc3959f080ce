/*
 * A toolbar item that shows or hides itself by adding itself to, or removing itself from, its
 * parent ContentPage's ToolbarItems collection whenever IsVisible changes. The change handler does
 * nothing while Parent is null, so the constructor schedules a delayed replay of the current
 * value.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PDUnit.Views
{
    public class HideableToolbarItem : ToolbarItem
    {
        public HideableToolbarItem()
        {
            InitVisibility();
        }

        async void InitVisibility()
        {
            await Task.Delay(100);

            // After 100 ms the item may have a Parent, so the current value (default false) is
            // applied then; the old value passed is ignored.
            OnIsVisibleChanged(this, false, IsVisible);
        }

        // Using a BindableProperty as the backing store for IsVisible. This enables animation, styling, binding, etc.
        public new bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(HideableToolbarItem), false,
                propertyChanged: OnIsVisibleChanged);

        static void OnIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var toolbarItem = bindable as ToolbarItem;
            if (toolbarItem.Parent == null)
            {
                return;
            }
            if (toolbarItem.Parent is ContentPage page && newValue is bool newBool)
            {
                var toolbarItems = page.ToolbarItems;
                // The Contains checks keep repeated true values from adding duplicates.
                if (newBool && !toolbarItems.Contains(toolbarItem))
                {
                    toolbarItems.Add(toolbarItem);
                }
                else if (!newBool && toolbarItems.Contains(toolbarItem))
                {
                    toolbarItems.Remove(toolbarItem);
                }
            }
        }
    }
}
