using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Builds a <see cref="Thickness"/> from four bound values: left, top, right and bottom. A value that is unset
    /// or not a number counts as 0.
    /// </summary>
    public class ThicknessConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A binding with fewer than four values throws here instead of producing a partial
            // thickness.
            if (values == null || values.Length < 4)
            {
                throw new ArgumentException("You must provide 4 values: left, top, right and bottom", nameof(values));
            }

            var sides = values.Take(4).Select(ToDouble).ToArray();
            return new Thickness(sides[0], sides[1], sides[2], sides[3]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static double ToDouble(object value)
        {
            try
            {
                // Strings are parsed with the invariant culture whatever the binding culture is,
                // so "1.5" gives 1.5. A string such as "abc" raises FormatException and counts as
                // 0.
                return value == null || value == DependencyProperty.UnsetValue ? 0d : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException)
            {
                return 0d;
            }
        }
    }
}
