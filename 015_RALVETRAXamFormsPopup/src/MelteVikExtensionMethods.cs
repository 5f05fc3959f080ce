/*
 * Helpers that walk up the Xamarin.Forms element tree. One adds the layout positions of a view and
 * its visual ancestors into a single point. The other two search the ancestors for a match, either
 * by type or by predicate.
 */
using System;
using Xamarin.Forms;

namespace RALVETRA.XamForms.Popup
{
    public static class MelteVikExtensionMethods
    {
        public static Point GetWindowCoordinates(this VisualElement view)
        {
            // Only the view's own X and Y are counted, not its TranslationX or TranslationY; each
            // ancestor adds its position plus its translation. For example, a view at X=10 inside
            // a layout at X=5 with TranslationX=2 gives 17.
            double x = view.X;
            double y = view.Y;
            // Throws when Parent is null; the walk stops at the first ancestor that is not a VisualElement.
            if (view.Parent.GetType() != typeof(Xamarin.Forms.Application))
            {
                VisualElement parent = view.Parent as VisualElement;
                while (parent != null)
                {
                    x += parent.X + parent.TranslationX;
                    y += parent.Y + parent.TranslationY;
                    // The ancestor whose parent is the Application is the last one added.
                    if (parent.Parent is Xamarin.Forms.Application)
                    {
                        parent = null;
                    }
                    else
                    {
                        parent = parent.Parent as VisualElement;
                    }
                }
            }
            return new Point(x, y);
        }

        public static T FindParent<T>(this Element visual) where T:Element
        {
            // The search starts at the element itself, so an element that is already a T is
            // returned unchanged.
            var curVisual = visual;
            while ((curVisual as T) == null)
            {
                // The search stops below the Application and returns null when it reaches the root
                // without a match.
                if (curVisual.Parent == null || curVisual.Parent is Xamarin.Forms.Application) return default(T);
                curVisual = curVisual.Parent;
            }
            return (T)curVisual;
        }

        public static Element FindParent(this Element visual, Predicate<Element> condition)
        {
            // Unlike the generic overload, this search skips the element itself and can go on up
            // to include the Application.
            if (visual.Parent == null) return null;
            var curVisual = visual.Parent;
            while (curVisual != null)
            {
                if (condition(curVisual)==true) return curVisual;
                curVisual = curVisual.Parent;
            }
            return null;
        }
    }
}
