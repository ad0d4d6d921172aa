using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Syrora.SoundStudio.Data;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
    /// <summary>
    /// Converts between <see cref="BaseCoordinates2D"/> and <see cref="Point"/>.
    /// </summary>
    [ValueConversion(typeof(BaseCoordinates2D), typeof(Point))]
    [ValueConversion(typeof(double), typeof(double))]
    [ValueConversion(typeof(Size), typeof(Size))]
    public sealed class CartesianToUnitCoordinatesConverter : IValueConverter
    {
        /// <summary>
        /// The maximum value of a <see cref="CartesianCoordinates2D"/> value on each axis.
        /// </summary>
        private double maximumCartesianCoordinate = 1.0;

        /// <summary>
        /// The scale to use.
        /// </summary>
        private double scale = 1.0;

        /// <summary>
        /// Gets or sets the maximum value of a <see cref="CartesianCoordinates2D"/> value on each axis.
        /// </summary>
        public double MaximumCartesianCoordinate
        {
            get
            {
                return this.maximumCartesianCoordinate;
            }

            set
            {
                // Values below 0.001 are rejected because the maximum divides Scale in Convert.
                if (value < 0.001)
                {
                    throw new ArgumentException("Value must be greater than zero!");
                }

                this.maximumCartesianCoordinate = value;
            }
        }

        /// <summary>
        /// Gets or sets the offset that must be applied when a <see cref="CartesianCoordinates2D"/> is converted to a <see cref="Point"/>.
        /// </summary>
        public Point Offset { get; set; }

        /// <summary>
        /// Gets or sets the scale that must be applied when a <see cref="CartesianCoordinates2D"/> is converted to a <see cref="Point"/>.
        /// </summary>
        public double Scale
        {
            get
            {
                return this.scale;
            }

            set
            {
                // A near-zero scale is rejected because ConvertBack divides by it. Negative values
                // are allowed and mirror the axes.
                if (Math.Abs(value) < 0.001)
                {
                    throw new ArgumentException("Value must not be zero!");
                }

                this.scale = value;
            }
        }

        /// <summary>
        /// Coverts a <see cref="CartesianCoordinates2D"/> to a <see cref="Point"/> or 
        /// a <see cref="Size"/> to another <see cref="Size"/> or
        /// a <see cref="double"/> to a <see cref="double"/>
        /// </summary>
        /// <param name="value">The <see cref="CartesianCoordinates2D"/> to convert.</param>
        /// <param name="targetType">The target type of the conversion.</param>
        /// <param name="parameter">The converter parameter.</param>
        /// <param name="culture">The culture of the conversion.</param>
        /// <returns>The <see cref="Point"/> value</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // For example, with Scale 0.5 and a maximum of 5, the factor is 0.1, so coordinate 5
            // maps to 0.5 plus Offset.
            var maxScale = this.Scale / this.MaximumCartesianCoordinate;

            if (value is BaseCoordinates2D)
            {
                // Any coordinate kind is normalised to display coordinates before scaling.
                var coordinates = new DisplayCoordinates2D((BaseCoordinates2D)value);
                return new Point(maxScale * coordinates.X + this.Offset.X, maxScale * coordinates.Y + this.Offset.Y);
            }

            if (value is Size)
            {
                var size = (Size)value;
                // A Size comes back with its width and height both scaled by maxScale.
                return new Size(maxScale * size.Width, maxScale * size.Height);
            }

            // Values that are not doubles give null.
            return (value as double?) * maxScale;
        }

        /// <summary>
        /// Coverst <paramref name="value"/> from a <see cref="Point"/> to a <see cref="CartesianCoordinates2D"/>.
        /// </summary>
        /// <param name="value">The vlaue to convert.</param>
        /// <param name="targetType">The target type of the conversion.</param>
        /// <param name="parameter">The converter parameter.</param>
        /// <param name="culture">The culture of the conversion.</param>
        /// <returns>The converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is the inverse factor. Offset is taken off before scaling so that ConvertBack
            // reverses a point conversion.
            var maxScale = this.MaximumCartesianCoordinate / this.Scale;

            if (value is Point)
            {
                var point = (Point)value;
                return new DisplayCoordinates2D((point.X - this.Offset.X) * maxScale, (point.Y - this.Offset.Y) * maxScale);
            }

            if (value is Size)
            {
                var size = (Size)value;
                // Width and height are both scaled by the inverse factor.
                return new Size(size.Width * maxScale, size.Height * maxScale);
            }

            return (value as double?) * maxScale;
        }
    }
}
