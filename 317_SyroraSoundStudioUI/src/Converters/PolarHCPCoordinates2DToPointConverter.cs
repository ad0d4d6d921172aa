/*
 * Turns polar coordinates into a WPF Point by way of the Cartesian coordinate type, and turns a
 * Point back into polar form the same way.
 */
namespace Syrora.SoundStudio.UI.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using Syrora.SoundStudio.Data;

    [ValueConversion(typeof(PolarHCPCoordinates2D), typeof(Point))]
    public sealed class PolarHCPCoordinates2DToPointConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var renderValue = value as PolarHCPCoordinates2D;
            if (renderValue != null)
            {
                var coordinates = new NormalCartesianCoordinates2D(renderValue);
                return new Point(coordinates.X, coordinates.Y);
            }

            // Null or any non-polar value gives null rather than an exception.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Point)
            {
                var renderValue = (Point)value;
                // The Point's X and Y go through the Cartesian constructor first, and the polar
                // constructor converts that result.
                return new PolarHCPCoordinates2D(new NormalCartesianCoordinates2D(renderValue.X, renderValue.Y));
            }

            return null;
        }

        #endregion
    }
}
