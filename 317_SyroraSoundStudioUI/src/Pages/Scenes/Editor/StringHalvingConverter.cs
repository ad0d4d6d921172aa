/*
 * Cuts a string at the first space at or after its middle so that no word is split, and falls back
 * to the exact middle when there is none. ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
    class StringHalvingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value as string;
            if (str == null)
            {
                return null;
            }

            // Example: "ab cd ef" (length 8) searches from index 4, finds the space at 5 and
            // returns "ab cd".
            var index = str.IndexOf(" ", str.Length / 2, StringComparison.CurrentCulture);
            if (index < 0)
            {
                // "abcdef" gives index 3 and returns "abc". An empty string returns "".
                index = str.Length / 2;
            }

            return str.Substring(0, index);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
