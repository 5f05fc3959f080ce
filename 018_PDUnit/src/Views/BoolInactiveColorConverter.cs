/*
 * Turns a bool binding value into a highlight color for Xamarin.Forms views, and turns a bool back
 * into 1 or 0.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PDUnit.Views
{
    // true (элемент отключён) — розовый, иначе — прозрачный.
    class BoolInactiveColorConverter : IValueConverter
    {
        /// <summary>
        /// Null or non-bool values fail the pattern match and give Transparent.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (value is bool disabled && disabled) ? Color.Pink : Color.Transparent;

        /// <summary>
        /// The cast throws unless value is a bool.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            (bool)value ? 1 : 0;
    }
}
