/*
 * Lets XAML give a font size in FontSizeConverter syntax, such as a unit suffix, and returns the
 * parsed double unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace Galmeria.Phoenix.GenieCustomControls
{
    public class FontSizeExtension : MarkupExtension
    {
        [TypeConverter(typeof(FontSizeConverter))]
        public double Size { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Size;
        }
    }
}
