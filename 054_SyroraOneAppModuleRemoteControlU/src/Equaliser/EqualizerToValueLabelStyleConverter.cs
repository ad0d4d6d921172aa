/*
 * Chooses a value-label style from two bound inputs: whether the label is touched, and the
 * equaliser type. The label gets a highlighted style only while touched. Streaming and Masker get
 * their own styles, and every other type gets SurroundingStyle. ConvertBack throws, so the binding
 * must be one-way.
 */
using System;
using System.Globalization;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Module.RemoteControl.UI.Equaliser
{
    public class EqualizerToValueLabelStyleConverter : IMultiValueConverter
    {
        public Style UnfocusedStyle { get; set; }

        public Style MaskerStyle { get; set; }

        public Style StreamingStyle { get; set; }

        public Style SurroundingStyle { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Index 0 must be the touched flag and index 1 the type. If either one has the wrong
            // runtime type, or is still null during binding setup, UnfocusedStyle is used.
            if (values[0] is not bool isTouched || values[1] is not EqualiserType equaliserType)
            {
                return UnfocusedStyle;
            }

            return isTouched
               ? equaliserType switch
               {
                   EqualiserType.Streaming => StreamingStyle,
                   EqualiserType.Masker => MaskerStyle,
                   _ => SurroundingStyle,
               }
               : UnfocusedStyle;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("One way converter");
        }
    }
}
