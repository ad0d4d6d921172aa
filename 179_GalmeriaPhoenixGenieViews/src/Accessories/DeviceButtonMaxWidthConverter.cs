/*
 * Computes the width of each device button in a row from four bound values: the available width,
 * the button list, an aspect flag and a gap. A multi-device button counts as two width units and a
 * single button as one. The gaps between buttons are subtracted before dividing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Accessories
{
    public class DeviceButtonMaxWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // All four bound values must be present and resolved; otherwise the binding receives
            // UnsetValue.
            if (values == null || values.Length < 4 || values.Contains(DependencyProperty.UnsetValue))
            {
                return DependencyProperty.UnsetValue;
            }
            var availableWidth = 0d;

            if (values[0] is double setWidth)
            {
                availableWidth = setWidth;
            }

            if (values[1] is not UICollection<DeviceData> buttonsSource)
            {
                return DependencyProperty.UnsetValue;
            }
            if (buttonsSource.IsNullOrEmpty())
            {
                return DependencyProperty.UnsetValue;
            }

            var keepAspectRatio = false;

            if (values[2] is bool setKeepAspectRatio)
            {
                keepAspectRatio = setKeepAspectRatio;
            }

            var gap = (values[3] as Gap)?.Value ?? 0;
            
            var multiDevicesNumber = buttonsSource.Count(x => x.IsMultiDevice) * 2;
            var singleDevicesNumber = buttonsSource.Count(x => !x.IsMultiDevice);
            var gapValue = (buttonsSource.Count - 1) * gap;
            // Example: 500 available, a gap of 10, and one multi plus two single buttons gives
            // floor((500 - 20) / 4) = 120. The list is non-empty here, so the divisor is at least
            // 1.
            var width = System.Math.Floor((availableWidth - gapValue) / (multiDevicesNumber + singleDevicesNumber));

            // With keepAspectRatio set, the unit width is doubled, which gives 240 in the example.
            return keepAspectRatio ? (width * 2) : width;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
