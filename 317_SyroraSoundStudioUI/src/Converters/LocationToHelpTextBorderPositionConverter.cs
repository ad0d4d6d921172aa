/*
 * Picks a help-text border corner from a point's quadrant and a flag, for a multi-binding of
 * exactly two values: a coordinate (Cartesian, or polar turned into Cartesian) and a nullable
 * bool. Any input that doesn't fit falls back to TopRight, and converting back is not supported.
 */
namespace Syrora.SoundStudio.UI.Converters
{
    #region

    using System;
    using System.Globalization;
    using System.Windows.Data;

    using Syrora.SoundStudio.Data;
    using Syrora.SoundStudio.UI.Enums;

    #endregion

    public sealed class LocationToHelpTextBorderPositionConverter : IMultiValueConverter
    {
        #region Public Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null && values.Length == 2)
            {
                var coordinates = values[0] as NormalCartesianCoordinates2D;
                // A polar value is turned into Cartesian form so the quadrant tests below can work
                // on X and Y.
                if (coordinates == null && values[0] is PolarHCPCoordinates2D)
                {
                    coordinates = new NormalCartesianCoordinates2D(values[0] as PolarHCPCoordinates2D);
                }

                // A missing or non-bool second value leaves this without a value, which sends the
                // call to the fallback.
                var rightMargin = values[1] as bool?;

                if (coordinates != null && rightMargin.HasValue)
                {
                    // The tests are strict, so a point on an axis counts as the non-positive side;
                    // e.g. X=3, Y=0 gives BottomRight when the flag is true, and TopLeft, the
                    // opposite corner, when it is false.
                    if (coordinates.X > 0)
                    {
                        if (coordinates.Y > 0)
                        {
                             return rightMargin.Value ? HelpTextBorderPosition.TopRight : HelpTextBorderPosition.BottomLeft;
                        }

                        return rightMargin.Value ? HelpTextBorderPosition.BottomRight : HelpTextBorderPosition.TopLeft;
                    }

                    if (coordinates.Y > 0)
                    {
                        return rightMargin.Value ? HelpTextBorderPosition.TopLeft : HelpTextBorderPosition.BottomRight;
                    }

                    return rightMargin.Value ? HelpTextBorderPosition.BottomLeft : HelpTextBorderPosition.TopRight;
                }
            }

            // Reached when values is null, doesn't hold exactly two items, or either item is of an
            // unsupported type.
            return HelpTextBorderPosition.TopRight;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
