#region

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

#endregion

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
///     ComparisonConverter compares ('==') an input value with a predefined value
///     (a parameter). If they match, as defined by the '==' method on the type of the input object,
///     the converter will return True <see cref="TrueValue" /> , otherwise it returns False
///     <see cref="FalseValue" />.
/// </summary>
[ValueConversion(typeof(object), typeof(object))]
public class ComparisonToObjectConverter<T> :
    IValueConverter,
    IMultiValueConverter
{
    #region Properties

    /// <summary>
    ///     Gets or sets the value to return when the ComparisonConverter matches the compared values.
    /// </summary>
    /// <value>The value when true.</value>
    public T TrueValue { get; set; }

    /// <summary>
    ///     Gets or sets the value to return when the ComparisonConverter does not match the compared values.
    /// </summary>
    /// <value>The value when false.</value>
    public T FalseValue { get; set; }

    #endregion Properties

    #region IValueConverter Members

    /// <summary>
    ///     Compares the value with the converter parameter.
    /// </summary>
    /// <param name="value">The input value.</param>
    /// <param name="targetType">The <see cref="Type" /> of data expected by the caller.</param>
    /// <param name="parameter">The value to compare with.</param>
    /// <param name="culture">
    ///     The <see cref="CultureInfo" /> to use when converting. This argument is not used in the
    ///     ComparisonConverter, just pass in CultureInfo.CurrentCulture here.
    /// </param>
    /// <returns>
    ///     Returns <see cref="TrueValue" /> if the value is equal to the parameter,
    ///     otherwise it returns <see cref="FalseValue" />.
    /// </returns>
    public object? Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture) { return PerformConversion(value, parameter); }

    /// <summary>
    ///     Returns the parameter value if the result is <see cref="TrueValue" />, otherwise it returns
    ///     <see cref="Binding.DoNothing" /> because <see cref="FalseValue" /> is not guaranteed to be equal to any particular
    ///     parameter and therefore it's not possible to convert it back.
    /// </summary>
    /// <param name="value">The value that is produced by the binding target.</param>
    /// <param name="targetType">The type to convert to.</param>
    /// <param name="parameter">The value to associate with the result.</param>
    /// <param name="culture">
    ///     The <see cref="CultureInfo" /> to use when converting. This argument is not used in the
    ///     ComparisonConverter, just pass in CultureInfo.CurrentCulture here.
    /// </param>
    /// <returns>
    ///     Returns the parameter if the value equals <see cref="TrueValue" />, otherwise
    ///     returns <see cref="Binding.DoNothing" />.
    /// </returns>
    public object? ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // Only a TrueValue can be mapped back to the parameter; any other value leaves the source
        // untouched.
        if (!value.Equals(TrueValue))
        {
            return Binding.DoNothing;
        }

        return parameter;
    }

    #endregion IValueConverter Members

    #region IMultiValueConverter Members

    /// <summary>
    ///     Converts an array of two values to True <see cref="TrueValue" /> or False <see cref="FalseValue" />.
    /// </summary>
    /// <param name="values">
    ///     Two value to copmare.
    ///     <list type="number">
    ///         <item>
    ///             <term>Value Index 0</term>
    ///             <description>Value to compair.</description>
    ///         </item>
    ///         <item>
    ///             <term>Value Index 1</term>
    ///             <description>Value to compair with.</description>
    ///         </item>
    ///     </list>
    /// </param>
    /// <param name="targetType">Ignored.</param>
    /// <param name="parameter">Ignored.</param>
    /// <param name="culture">Ignored.</param>
    /// <returns>
    ///     Returns <see cref="TrueValue" /> if the value is equal to the parameter, otherwise it returns
    ///     <see cref="FalseValue" />.
    /// </returns>
    /// <exception cref="ArgumentException">
    ///     if values is null or holds fewer than two values
    /// </exception>
    public virtual object? Convert(
        object[] values,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // Values beyond the second are ignored.
        if ((values == null) || (values.Length < 2))
        {
            throw new ArgumentException(
                "You must provide 2 values: the enumerated value in question, and the target value to compare against",
                nameof(values));
        }

        // Only the first value is checked for Unset; an Unset second value is compared like any
        // other object.
        if (values[0] == DependencyProperty.UnsetValue)
        {
            return DependencyProperty.UnsetValue;
        }

        return PerformConversion(values[0], values[1]);
    }

    public virtual object[]? ConvertBack(
        object value,
        Type[] targetTypes,
        object parameter,
        CultureInfo culture) { throw new NotImplementedException(); }

    #endregion IMultiValueConverter Members

    #region Methods

    /// <summary>
    /// Shared by the single and multi binding paths: parameter is the ConverterParameter or
    /// values[1].
    /// </summary>
    private T PerformConversion(object value, object parameter)
    {
        // Two nulls count as a match; one null against a non-null never does.
        if ((value == null) || (parameter == null))
        {
            return value == parameter ? TrueValue : FalseValue;
        }

        // Uses Equals of the value's runtime type, so an enum against the string "Yes" from XAML
        // does not match.
        return value.Equals(parameter) ? TrueValue : FalseValue;
    }

    #endregion
}
