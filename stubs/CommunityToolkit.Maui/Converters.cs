// Stand-in for CommunityToolkit.Maui (not served): value converters.
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace CommunityToolkit.Maui.Converters;

public interface ICommunityToolkitValueConverter : IValueConverter
{
    Type FromType { get; }
    Type ToType { get; }
    object? DefaultConvertReturnValue { get; }
    object? DefaultConvertBackReturnValue { get; }
}

public abstract class BaseConverterOneWay<TFrom, TTo> : BaseConverter<TFrom, TTo>
{
    public override TFrom DefaultConvertBackReturnValue { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    public override TFrom ConvertBackTo(TTo value, CultureInfo? culture) => throw new NotSupportedException($"{GetType()} converts one way only.");
}

/// <summary>Converter with typed Convert/ConvertBack; a value of another type gives the default return value.</summary>
public abstract class BaseConverter<TFrom, TTo> : ValueConverterExtension, ICommunityToolkitValueConverter
{
    public abstract TTo DefaultConvertReturnValue { get; set; }
    public abstract TFrom DefaultConvertBackReturnValue { get; set; }

    public Type FromType => typeof(TFrom);
    public Type ToType => typeof(TTo);
    object? ICommunityToolkitValueConverter.DefaultConvertReturnValue => DefaultConvertReturnValue;
    object? ICommunityToolkitValueConverter.DefaultConvertBackReturnValue => DefaultConvertBackReturnValue;

    public abstract TTo ConvertFrom(TFrom value, CultureInfo? culture);
    public abstract TFrom ConvertBackTo(TTo value, CultureInfo? culture);

    object? IValueConverter.Convert(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        // A value that is neither TFrom nor an allowed null gives DefaultConvertReturnValue here
        // without error, unlike the toolkit, which throws an ArgumentException unless its option
        // to suppress converter exceptions is turned on.
        if (value is TFrom typed || (value is null && default(TFrom) is null))
        {
            return ConvertFrom((TFrom)value!, culture);
        }
        return DefaultConvertReturnValue;
    }

    object? IValueConverter.ConvertBack(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        if (value is TTo || (value is null && default(TTo) is null))
        {
            return ConvertBackTo((TTo)value!, culture);
        }
        return DefaultConvertBackReturnValue;
    }
}

/// <summary>A converter usable as a XAML markup extension (returns itself).</summary>
public abstract class ValueConverterExtension : BindableObject, IMarkupExtension<ICommunityToolkitValueConverter>
{
    ICommunityToolkitValueConverter IMarkupExtension<ICommunityToolkitValueConverter>.ProvideValue(IServiceProvider serviceProvider) => (ICommunityToolkitValueConverter)this;
    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
}

public class InvertedBoolConverter : BaseConverter<bool, bool>
{
    public override bool DefaultConvertReturnValue { get; set; }
    public override bool DefaultConvertBackReturnValue { get; set; }
    public override bool ConvertFrom(bool value, CultureInfo? culture = null) => !value;
    public override bool ConvertBackTo(bool value, CultureInfo? culture = null) => !value;
}

public class IsStringNotNullOrEmptyConverter : BaseConverterOneWay<string?, bool>
{
    public override bool DefaultConvertReturnValue { get; set; }
    public override bool ConvertFrom(string? value, CultureInfo? culture = null) => !string.IsNullOrEmpty(value);
}

public class IsStringNotNullOrWhiteSpaceConverter : BaseConverterOneWay<string?, bool>
{
    public override bool DefaultConvertReturnValue { get; set; }
    public override bool ConvertFrom(string? value, CultureInfo? culture = null) => !string.IsNullOrWhiteSpace(value);
}

public class IsNullConverter : BaseConverterOneWay<object?, bool>
{
    public override bool DefaultConvertReturnValue { get; set; }
    public override bool ConvertFrom(object? value, CultureInfo? culture = null) => value is null;
}

/// <summary>TrueObject for true, FalseObject for false.</summary>
public class BoolToObjectConverter : BaseConverterOneWay<bool, object?>
{
    public object? TrueObject { get; set; }
    public object? FalseObject { get; set; }
    public override object? DefaultConvertReturnValue { get; set; }
    /// <summary>
    /// This stub converts one way only, so ConvertBack throws; the toolkit's BoolToObjectConverter
    /// also converts back, giving true for a value equal to TrueObject and false for one equal to
    /// FalseObject.
    /// </summary>
    public override object? ConvertFrom(bool value, CultureInfo? culture = null) => value ? TrueObject : FalseObject;
}

/// <summary>True when the bound value is not null.</summary>
public class IsNotNullConverter : BaseConverterOneWay<object?, bool>
{
    public override bool DefaultConvertReturnValue { get; set; }
    public override bool ConvertFrom(object? value, CultureInfo? culture = null) => value is not null;
}

/// <summary>True when the bound value equals the converter parameter.</summary>
public class IsEqualConverter : ValueConverterExtension, ICommunityToolkitValueConverter
{
    public Type FromType => typeof(object);
    public Type ToType => typeof(bool);
    public object? DefaultConvertReturnValue { get; set; } = false;
    public object? DefaultConvertBackReturnValue => null;

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo? culture)
        => (value != null && value.Equals(parameter)) || (value == null && parameter == null);

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo? culture)
        => throw new NotSupportedException($"{GetType()} converts one way only.");
}

public enum MultiBindingCondition
{
    None,
    All,
    Any,
    Exact,
    GreaterThan,
    LessThan
}

/// <summary>True when the bound booleans meet the condition (all, any, none, or a count of true values).</summary>
public class VariableMultiValueConverter : IMultiValueConverter
{
    public MultiBindingCondition ConditionType { get; set; }

    public int Count { get; set; }

    public object? Convert(object?[]? values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values is null || values.Length == 0)
            return false;
        var trueCount = values.Count(value => value is true);
        return ConditionType switch
        {
            MultiBindingCondition.All => trueCount == values.Length,
            MultiBindingCondition.Any => trueCount > 0,
            MultiBindingCondition.None => trueCount == 0,
            MultiBindingCondition.Exact => trueCount == Count,
            MultiBindingCondition.GreaterThan => trueCount > Count,
            MultiBindingCondition.LessThan => trueCount < Count,
            _ => false
        };
    }

    public object?[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>Converters run one after another, each on the previous one's result.</summary>
public class MultiConverter : List<ICommunityToolkitValueConverter>, IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        this.Aggregate(value, (current, converter) => converter.Convert(current, converter.ToType, parameter, culture));

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        Enumerable.Reverse(this).Aggregate(value, (current, converter) => converter.ConvertBack(current, converter.FromType, parameter, culture));
}

/// <summary>True when the value lies between MinValue and MaxValue (both included; an unset bound does not limit).</summary>
public class IsInRangeConverter : BaseConverterOneWay<IComparable, bool>
{
    public override bool DefaultConvertReturnValue { get; set; }

    public IComparable? MinValue { get; set; }

    public IComparable? MaxValue { get; set; }

    public override bool ConvertFrom(IComparable value, CultureInfo? culture = null) =>
        value is not null
        && (MinValue is null || value.CompareTo(System.Convert.ChangeType(MinValue, value.GetType(), culture)) >= 0)
        && (MaxValue is null || value.CompareTo(System.Convert.ChangeType(MaxValue, value.GetType(), culture)) <= 0);
}
