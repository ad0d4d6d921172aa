#region

using System;
using System.Windows;
using System.Windows.Data;

#endregion

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
///     ComparisonConverter compares ('==') an input value with a predefined value
///     (a parameter). If they match, as defined by the '==' method on the type of the input object,
///     the converter will return True, otherwise it returns False.
/// </summary>
/// <example>
///     <code>
///     public MyClass : INotifyPropertyChanged
///     {
///     public double MyValue { get { return _myValue;} }
///     // fire PropertyChanged for MyValue as appropriate
///     }
///     <!--convert 'true' if 'BasicValue' is equal to the bound property 'MyValue'-->
///     <Rectangle Fill="{Binding Source={StaticResource data}, Path=MyValue, Converter={StaticResource comparisonConverter},
///     ConverterParameter=BasicValue}"/>
///     </code>
/// </example>
/// <example>
///     <code>
///     <!--partial contents of App.xaml resource section-->
///     <comparisonConverter:ComparisonConverter x:Key="comparisonConverter"/>
///     <visibilityComparisonConverter:VisibilityComparisonConverter x:Key="visibilityComparisonConverter"/>
///     <!--convert to 'Visibility.Hidden' if 'Yes' is equal to the bound property 'MyValue'-->
///     <Rectangle Fill="Red" Visibility="{Binding Source={StaticResource data}, Path=MyValue,
///     Converter={StaticResource visibilityComparisonConverter}, ConverterParameter=Yes}"/>
///     <!--This else statement will convert to 'Visibility.Visible' if 'MyValue' is anything other than 'Yes'-->
///     <Rectangle Fill="Blue" Visibility="{Binding Source={StaticResource data}, Path=MyValue,
///     Converter={StaticResource visibilityComparisonConverter}, ConverterParameter=No}"/>
///     </code>
/// </example>
public class ComparisonConverter : ComparisonToObjectConverter<bool>
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="ComparisonConverter" /> class.
    /// </summary>
    public ComparisonConverter()
    {
        // Gives a plain bool result so the converter can feed bool properties directly.
        TrueValue = true;
        FalseValue = false;
    }
}
