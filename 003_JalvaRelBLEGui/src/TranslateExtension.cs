/*
 * XAML markup extension that translates its Text content property through Translate.Get and
 * returns an empty string when Text is null.
 */
using System;
using System.Resources;


namespace JalvaRel.BLE.Gui
{
    [Xamarin.Forms.ContentProperty("Text")]

    public class TranslateExtension : Xamarin.Forms.Xaml.IMarkupExtension
    {
        public string Text { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return string.Empty;
            }

            return Translate.Get(Text);
        }
    }
}
