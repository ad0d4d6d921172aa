namespace Syrora.SoundStudio.UI.Converters
{
    #region

    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    #endregion

    /// <summary>
    ///     A helper converter translating the device various coordinates to logical coordinates used by the canvas chart.
    /// </summary>
    public sealed class DeviceToLogicalCoordinatesConverter : IValueConverter
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="DeviceToLogicalCoordinatesConverter" /> class.
        /// </summary>
        /// <param name="center">The point where the geometrical center of the coordinate system is in. </param>
        /// <param name="ratio">The ratio between physical and logical dimensions.</param>
        public DeviceToLogicalCoordinatesConverter(Point center, double ratio)
        {
            // Ratio must be nonzero; ConvertBack divides by it.
            this.Center = center;
            this.Ratio = ratio;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets or sets the center point.
        /// </summary>
        internal Point Center { get; set; }

        /// <summary>
        ///     Gets or sets the ratio.
        /// </summary>
        internal double Ratio { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Converts the specified point.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The point translated to logical coordinates.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Point))
            {
                return null;
            }

            // invert the Y axis, scale by the ratio and move to the center
            var coordinates = (Point)value;
            // Screen Y grows downward, so device Y is negated. Example: center (100,100), ratio 2,
            // point (3,4) gives (106,92).
            return new Point(
                this.Ratio * coordinates.X + this.Center.X, this.Ratio * (-coordinates.Y) + this.Center.Y);
        }

        /// <summary>
        ///     Converts a point in the opposite direction.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The point translated from logical coordinates to device coordinates.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Point))
            {
                return null;
            }

            var coordinates = (Point)value;
            // Exact inverse of Convert: (106,92) with the same center and ratio gives (3,4).
            return new Point((coordinates.X - this.Center.X) / this.Ratio, -((coordinates.Y - this.Center.Y) / this.Ratio));
        }

        #endregion
    }
}
