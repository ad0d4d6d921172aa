#region

using System.Windows;

#endregion

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
///     VisibilityComparisonConverter compares ('==') an input value ...
/// </summary>
/// <remarks>
///     Converts to and from Visibility.Visible and Visibility.Collapsed
/// </remarks>
/// <example>
///     <code>
///     <!--partial contents of the UserControl.Resources section-->
///     <visibilityComparisonConverter:VisibilityComparisonConverter x:Key="visibilityComparisonConverter"/>
///     <!--convert to 'Visibility.Visible' if 'MyValue' is 'BasicValue', otherwise to 'Visibility.Collapsed'-->
///     <TextBlock Visibility="{Binding Path=MyValue, Converter={StaticResource visibilityComparisonConverter}, ConverterParameter=BasicValue}"/>
///     </code>
/// </example>
public class VisibilityComparisonConverter : ComparisonToObjectConverter<Visibility>
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="VisibilityComparisonConverter" /> class.
    /// </summary>
    public VisibilityComparisonConverter()
    {
        // Collapsed rather than Hidden, so a non-matching element takes up no layout space.
        TrueValue = Visibility.Visible;
        FalseValue = Visibility.Collapsed;
    }
}
