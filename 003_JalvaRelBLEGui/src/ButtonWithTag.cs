/*
 * Extends a button with a bindable Tag property that holds any object, so a click handler can read
 * what the button stands for.
 */
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    public class ButtonWithTag : Button
    {
        public static readonly BindableProperty TagProperty =
               BindableProperty.Create("Tag", typeof(object), typeof(ButtonWithTag), null, BindingMode.TwoWay);

        public object Tag 
        { 
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }
    }
}
