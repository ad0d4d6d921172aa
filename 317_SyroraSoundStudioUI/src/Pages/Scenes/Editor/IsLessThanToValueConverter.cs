/*
 * Maps a value to WhenTrue when it is numerically less than the binding parameter, and otherwise
 * to WhenFalse. Both are read as doubles using the binding culture. Converting back always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
    internal class IsLessThanToValueConverter : IValueConverter
    {
        public object WhenTrue { get; set; }
        public object WhenFalse { get; set; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IConvertible x && parameter is IConvertible y)
            {
                return x.ToDouble(culture) < y.ToDouble(culture) ? this.WhenTrue : this.WhenFalse;
            }

            // A value or parameter that is null or not IConvertible falls through to WhenFalse,
            // for example a value of 3 with a parameter of "5" gives WhenTrue.
            return this.WhenFalse;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("This converter does not support reverse conversion.");
        }
    }
}
