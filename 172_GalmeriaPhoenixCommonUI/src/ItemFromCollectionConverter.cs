using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI
{
    // CollectionOperation stands twice; the copy in Enums.cs (same members) is built.
    // public enum CollectionOperation
    // {
    //     First,
    //     Last,
    //     ByIndex
    // }

    /// <summary>
    /// Returns a single item of the bound collection: the first, the last
    /// or the one at <see cref="Index"/>, depending on <see cref="CollectionOperation"/>.
    /// </summary>
    public class ItemFromCollectionConverter : IValueConverter
    {
        public CollectionOperation CollectionOperation { get; set; }
        public int Index { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only collections of reference types match IEnumerable<object> through covariance; a
            // List<int>, for example, is rejected here.
            if (value is IEnumerable<object>)
            {
                switch (this.CollectionOperation)
                {
                    case CollectionOperation.First:
                        // An empty collection, or an Index out of range, yields null.
                        return ((IEnumerable<object>)value).FirstOrDefault();
                    case CollectionOperation.Last:
                        return ((IEnumerable<object>)value).LastOrDefault();
                    case CollectionOperation.ByIndex:
                        return ((IEnumerable<object>)value).ElementAtOrDefault(Index);
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }
            }
            else
            {
                throw new ArgumentException("Not an IEnumerable", "value");
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
