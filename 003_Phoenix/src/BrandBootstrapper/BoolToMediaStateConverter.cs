/*
 * Converts a bound bool into a MediaElement playback state, in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Phoenix.BrandBootstrapper
{
    public class BoolToMediaStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives Play; false, null or any non-bool value gives Close.
            if (value is bool status)
            {
                return status ? MediaState.Play : MediaState.Close;
            }
            else
            {
                return MediaState.Close;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Two-way bindings through this converter throw, because ConvertBack is not supported.
            throw new NotSupportedException();
        }
    }
}
