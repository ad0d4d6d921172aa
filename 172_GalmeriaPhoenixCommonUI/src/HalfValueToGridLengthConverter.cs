/*
 * Turns a bound double into a pixel GridLength of half its size, for example 300 into 150. The
 * value must be a boxed double, and changes never flow back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI
{
    public class HalfValueToGridLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new GridLength((double)value / 2);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
