using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Interpolates the bound value using two values for input against two values for output.
    /// </summary>
    public class InterpolateValueConverter :
        IValueConverter
    {
        private double x1;
        private double x2;

        private double y1;
        private double y2;

        /// <summary>
        /// The setters accept int, double, GridLength or an invariant-culture numeric string, and
        /// store a double; the getters return that double boxed.
        /// </summary>
        public object X1
        {
            get { return this.x1; }
            set { this.x1 = ExtractValue(value, "X1"); }
        }

        public object X2
        {
            get { return this.x2; }
            set { this.x2 = ExtractValue(value, "X2"); }
        }

        public object Y1
        {
            get { return this.y1; }
            set { this.y1 = ExtractValue(value, "Y1"); }
        }

        public object Y2
        {
            get { return this.y2; }
            set { this.y2 = ExtractValue(value, "Y2"); }
        }

        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            // determine -what- x is on this conversion.
            double x = ExtractValue(value, "value");

            // gather the actual values used for the interpolation.
            double x1 = this.x1;
            double y1 = this.y1;
            double x2 = this.x2;
            double y2 = this.y2;

            // determine -where- the interpolation needs to occur.
            // x1 represents the lower boundary of the interpolation.
            // x2 represents the upper boundary of the interpolation.

            // ensure that x2 is larger than x1, otherwise swap the values.
            if (this.x1 > this.x2)
            {
                x1 = this.x2;
                y1 = this.y2;
                x2 = this.x1;
                y2 = this.y1;
            }

            // now compare -where- we are against these boundaries. 
            // this will determine how the output is going to be computed, since 
            // there are 3 possibilities: the value is too high, the value is too low,
            // and the value falls within the range of the interpolation parameters.

            double result;

            // x is at or above the upper limit -or-
            if (x >= x2)
            {
                // if >= x2, then we use the upper value
                result = y2;
            }
            // x is equal to or below the lower limit -or-
            else if (x <= x1)
            {
                // if <= x1, then we use the lower value
                result = y1;
            }
            // x falls somewhere in between the upper and lower limits.
            else
            {
                // we need to interpolate within the range.
                // compute the range of the dependent (output) and independent (value) values
                var independentRange = x2 - x1;
                var dependentRange = y2 - y1;

                // compute how far along the independent range we are currently
                var independentOffset = x - x1;

                // protect against division by zero
                if (independentRange < double.Epsilon)
                {
                    result = y1;
                }
                else
                {
                    // interpolate the final value
                    result = y1 + (dependentRange * (independentOffset / independentRange));
                }

            }

            // For a GridLength target the result becomes a star size, so it acts as a proportional
            // weight.
            if (targetType == typeof(GridLength))
            {
                return new GridLength(result, GridUnitType.Star);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static double ExtractValue(object value, string valueName)
        {
            try
            {
                if (value == null)
                    throw new ArgumentNullException(valueName);

                if (value is int)
                    return (int)value;

                if (value is double)
                    return (double)value;

                if (value is GridLength)
                    return ((GridLength)value).Value;

                // Parsing uses the invariant culture, so "1.5" parses the same way under every UI
                // locale.
                return double.Parse(System.Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // Every failure, including null, is rethrown as the same ArgumentException naming
                // the offending property.
                throw new ArgumentException("value must be an integer, double or GridLength", valueName);
            }
        }
    }
}
