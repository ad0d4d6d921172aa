/*
 * Localizes a list of resource keys by passing each one through the base key-to-resource lookup
 * with a string target. The Select is deferred, so the lookups run only when the result is
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI
{
    public class KeyCollectionToResourceConverter : KeyToResourceConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable<string> resourceKeys)
            {
                return resourceKeys.Select(str => (string)base.Convert(str, typeof(string), parameter, culture));
            }

            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
