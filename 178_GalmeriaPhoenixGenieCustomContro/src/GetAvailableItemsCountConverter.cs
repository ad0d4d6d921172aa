/*
 * Counts the items of a UICollection of HierarchicalUIData whose IsAvailable is true, for one-way
 * bindings; null, unset or any other value type yields DependencyProperty.UnsetValue so the
 * binding uses its fallback, an empty collection gives 0, and converting back throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieCustomControls
{
    public class GetAvailableItemsCountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            if (!(value is UICollection<HierarchicalUIData> collection))
            {
                return DependencyProperty.UnsetValue;
            }

            return collection.Count(item => item.IsAvailable);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
