/*
 * Picks a row background for alternating-color lists from a multi-binding whose first value is a
 * row index and whose last value is the total line count. Short lists, and rows whose index cannot
 * be read, stay transparent. Otherwise odd and even rows, counted from one, get the two configured
 * brushes. The brushes and the threshold are dependency properties, so they can themselves be
 * bound or styled.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Galmeria.Phoenix.CommonUI
{
    public class IndexToBrushConverter : DependencyObject, IMultiValueConverter
    {
        public SolidColorBrush EvenLineNumberBrush
        {
            get { return (SolidColorBrush) GetValue(EvenLineNumberBrushProperty); }
            set { SetValue(EvenLineNumberBrushProperty, value); }
        }

        public static readonly DependencyProperty EvenLineNumberBrushProperty =
            DependencyProperty.Register("EvenLineNumberBrush", typeof(SolidColorBrush), typeof(IndexToBrushConverter),
                new PropertyMetadata(Brushes.Transparent));

        public SolidColorBrush OddLineNumberBrush
        {
            get { return (SolidColorBrush) GetValue(OddLineNumberBrushProperty); }
            set { SetValue(OddLineNumberBrushProperty, value); }
        }

        public static readonly DependencyProperty OddLineNumberBrushProperty =
            DependencyProperty.Register("OddLineNumberBrush", typeof(SolidColorBrush), typeof(IndexToBrushConverter),
                new PropertyMetadata(Brushes.Transparent));

        public int MinimumNumberOfLinesForAlternatingColors
        {
            get { return (int) GetValue(MinimumNumberOfLinesForAlternatingColorsProperty); }
            set { SetValue(MinimumNumberOfLinesForAlternatingColorsProperty, value); }
        }

        public static readonly DependencyProperty MinimumNumberOfLinesForAlternatingColorsProperty =
            DependencyProperty.Register("MinimumNumberOfLinesForAlternatingColors", typeof(int), typeof(IndexToBrushConverter),
                new PropertyMetadata(3));

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The threshold applies only when the count parses as an integer. With the default of
            // 3, a count of 2 makes every row Transparent, while a missing or non-numeric count
            // leaves alternation on.
            if (values.Last() != null && int.TryParse(values.Last().ToString(), out var numberOfLines) &&
                numberOfLines < MinimumNumberOfLinesForAlternatingColors)
            {
                return Brushes.Transparent;
            }

            if (values.First() == null || !int.TryParse(values.First().ToString(), out var index))
            {
                return Brushes.Transparent;
            }

            return ((index + 1) % 2 != 0) ? OddLineNumberBrush : EvenLineNumberBrush;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
