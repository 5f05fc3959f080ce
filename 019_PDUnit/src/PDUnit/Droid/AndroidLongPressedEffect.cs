/*
 * Android side of a long-press effect. When attached to a Xamarin.Forms element it hooks the
 * native view's LongClick event. On each long press it runs the command stored on that element
 * through LongPressedEffect, passing the parameter stored beside it. _attached keeps attach and
 * detach paired, so the handler is subscribed at most once.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using PDUnit.Effects;
using Color = Xamarin.Forms.Color;
using AView = Android.Views.View;


namespace PDUnit.Droid
{
    public class AndroidLongPressedEffect : PlatformEffect
    {
        bool _attached;

        /// <summary>
        /// Do not delete-used explicitly in MainActivity.cs Initialization
        /// </summary>
        public static void Initialize()
        {
        }

        public AndroidLongPressedEffect()
        {
        }

        protected override void OnAttached()
        {
            if (!_attached)
            {
                // Control is the native control. Elements without one have only the Container
                // view, so the handler goes there instead.
                if (Control != null)
                {
                    Control.Clickable = false;
                    Control.LongClickable = true;
                    Control.LongClick += Control_LongClick;
                }
                else
                {
                    Container.Clickable = false;
                    Container.LongClickable = true;
                    Container.LongClick += Control_LongClick;
                }

                _attached = true;
            }
        }

        private void Control_LongClick(object sender, AView.LongClickEventArgs e)
        {
            // Nothing runs when no command is set on the element. The parameter is read at press
            // time, so later changes to it are picked up.
            LongPressedEffect.GetCommand(Element)?.Execute(LongPressedEffect.GetCommandParameter(Element));
        }

        protected override void OnDetached()
        {
            if (_attached)
            {

                // The same Control-or-Container choice as in OnAttached picks the view to
                // unsubscribe from.
                if (Control != null)
                {
                    Control.LongClickable = true;
                    Control.LongClick -= Control_LongClick;
                }
                else
                {
                    Container.LongClickable = true;
                    Container.LongClick -= Control_LongClick;
                }

                _attached = false;
            }
        }
    }
}
