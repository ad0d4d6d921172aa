/*
 * Computes the corner radius for content inside a rounded border, so its corners follow the inner
 * edge of the border's stroke. The multi-binding supplies a Thickness and a CornerRadius in either
 * order. Each corner of the result is the outer radius minus the border thickness, never below
 * zero.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI
{
    public class InnerRadiusConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            if (values.Length != 2)
            {
                throw new ArgumentException("The input should contain two elements", "values");
            }

            CornerRadius radius;
            Thickness thickness;

            // Both orders are accepted; anything else, including two values of the same type,
            // throws.
            if (values[0] is Thickness && values[1] is CornerRadius)
            {
                thickness = (Thickness)values[0];
                radius = (CornerRadius)values[1];
            }
            else if (values[0] is CornerRadius && values[1] is Thickness)
            {
                radius = (CornerRadius)values[0];
                thickness = (Thickness)values[1];
            }
            else
            {
                throw new ArgumentException("One of the array elements should be CornerRadius and the other should be Thickness", "values");
            }

            // I don't think it makes sense to support non-uniform thickness out of box, so let's not
            double uniformThickness = thickness.Left;
            // Only a thickness that is equal on all four sides gives a single inner offset, so any
            // other thickness throws NotSupportedException.
            if (thickness.Top != uniformThickness || thickness.Right != uniformThickness || thickness.Bottom != uniformThickness)
            {
                throw new NotSupportedException("Non-uniform thickness is not supported");
            }

            // Starting from zero clamps each corner: with thickness 4, an outer radius of 10
            // becomes 6, while a radius of 3 or 4 stays 0 because its if is skipped.
            CornerRadius result = new CornerRadius(0);

            if (radius.TopLeft > uniformThickness)
            {
                result.TopLeft = radius.TopLeft - uniformThickness;
            }

            if (radius.TopRight > uniformThickness)
            {
                result.TopRight = radius.TopRight - uniformThickness;
            }

            if (radius.BottomRight > uniformThickness)
            {
                result.BottomRight = radius.BottomRight - uniformThickness;
            }

            if (radius.BottomLeft > uniformThickness)
            {
                result.BottomLeft = radius.BottomLeft - uniformThickness;
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
