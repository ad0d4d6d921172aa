/*
 * Pulls the new on/off state out of a switch's ToggledEventArgs for one-way bindings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Syrora.OneApp.Lib.InternalFramework;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Converters
{
    [Open]
    public class ToggledEventArgsToBoolConverterBase : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ToggledEventArgs decodeToggled)
            {
                return decodeToggled.Value;
            }
            
            // A null or any other type maps to off rather than throwing.
            return false;
        }

        /// <summary>
        /// Writing a value back is unsupported and always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("One way converter");
        }
    }
}
