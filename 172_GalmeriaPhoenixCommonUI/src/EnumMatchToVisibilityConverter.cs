using System;
using System.Windows;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Converts an Enum value to visibility value based on the specified "TrueValue" and "FalseValue" values.
    /// The binding must point to an enum. The enum value is bound with the TwoWay binding to a "true" visibility value in the xaml based on the parameter value.
    /// Call ConvertBack on the TwoWay binding to make the visibility value to set the bound enum.
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(Visibility))]
    public class EnumMatchToVisibilityConverter : EnumMatchToObjectConverter<Visibility>
    {
        /// <summary>
        /// Makes a match show the element and a non-match remove it from layout, instead of only
        /// hiding it.
        /// </summary>
        public EnumMatchToVisibilityConverter()
        {
            TrueValue = Visibility.Visible;
            FalseValue = Visibility.Collapsed;
        }
    }
}
