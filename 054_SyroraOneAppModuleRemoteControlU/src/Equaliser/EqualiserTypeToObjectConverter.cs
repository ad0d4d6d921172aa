/*
 * Picks one of three bindable values by equaliser type. Streaming and Masker get their own values.
 * Any other type, a null, or a value that is not an EqualiserType falls back to DefaultValue.
 * ConvertBack throws NotSupportedException, so only one-way bindings can use it.
 */
using System;
using System.Globalization;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Module.RemoteControl.UI.Equaliser
{
    public class EqualiserTypeToObjectConverter : IValueConverter
    {
        public object StreamingValue { get; set; }

        public object MaskerValue { get; set; }

        public object DefaultValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is EqualiserType type
                ? type switch
                {
                    EqualiserType.Streaming => StreamingValue,
                    EqualiserType.Masker => MaskerValue,
                    _ => DefaultValue,
                }
                : DefaultValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("One way converter");
        }
    }
}
