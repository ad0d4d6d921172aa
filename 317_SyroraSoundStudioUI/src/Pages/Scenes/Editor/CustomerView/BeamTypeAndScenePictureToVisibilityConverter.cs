/*
 * Multi-binding converter that shows an element only when the first value is BeamType.Picture and
 * the second is a non-null Uri. Every other input, including a wrong value count, a non-BeamType
 * first value or a non-Uri second value, gives Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Syrora.SoundStudio.Model;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor.CustomerView
{
    public sealed class BeamTypeAndScenePictureToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length != 2 || !(values[0] is BeamType))
                return Visibility.Collapsed;

            if ((BeamType)values[0] != BeamType.Picture)
                return Visibility.Collapsed;

            return (values[1] as Uri) == null ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// One-way only: pushing a value back through the binding throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
