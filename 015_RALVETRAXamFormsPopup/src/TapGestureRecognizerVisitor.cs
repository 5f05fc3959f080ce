/*
 * Adds a tap recognizer from the factory to a view and to every View below it that is reached
 * through ILayoutController children. Buttons are left out. Each recognizer's CommandParameter is
 * set to the view it sits on, so a shared command receives the tapped view. The factory is called
 * once per view, so no two views share a recognizer instance.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace RALVETRA.XamForms.Popup
{
    static class TapGestureRecognizerVisitor
    {
        public static void Visit(View view, Func<GestureRecognizer> factoryMethod)
        {
            GestureRecognizer gestureRecognizer = factoryMethod();
            TapGestureRecognizer tapGestureRecognizer = gestureRecognizer as TapGestureRecognizer;
            // The root's recognizer must be a TapGestureRecognizer. The check comes before Add, so
            // nothing is attached when it throws.
            if (!(gestureRecognizer is TapGestureRecognizer))
                throw new InvalidOperationException("The factoryMethod must return a TapGestureRecognizer");
            tapGestureRecognizer.CommandParameter = view;
            view.GestureRecognizers.Add(gestureRecognizer);
            VisitChildren(view as ILayoutController, factoryMethod);
        }

        private static void VisitChildren(ILayoutController controller, Func<GestureRecognizer> factoryMethod)
        {
            // This is null when the root or a child is not a layout controller, which ends the
            // recursion.
            if (controller == null || controller.Children.Count == 0)
                return;
            foreach (Element child in controller.Children)
            {
                // Recursion runs first, so a nested layout's descendants get recognizers before
                // the layout itself does. The layout is still a View and gets its own recognizer
                // below.
                if (child is ILayoutController)
                    VisitChildren(child as ILayoutController, factoryMethod);
                View view = child as View;
                if (view == null)
                    continue;
                if (view is Button)
                    continue;
                GestureRecognizer gestureRecognizer = factoryMethod();
                TapGestureRecognizer tapGestureRecognizer = gestureRecognizer as TapGestureRecognizer;
                // For children, a recognizer that is not a TapGestureRecognizer is still added,
                // just without a CommandParameter.
                if (tapGestureRecognizer != null)
                    tapGestureRecognizer.CommandParameter = view;
                view.GestureRecognizers.Add(gestureRecognizer);
            }
        }
    }
}
