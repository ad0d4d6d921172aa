/*
 * Converts one variable's values between primitive and conventional form, and between primitive
 * values and enum names. The value map of exact pairs is tried first. Failing that, the
 * range-keyed delegates are scanned, and the first range containing the value supplies the
 * conversion; a value within 0.00001 outside a bound is snapped onto it first. The AddConverter
 * overloads fill both stores. Try methods return null on failure. PrimToConv, ConvToPrim and
 * EnumToPrim throw, while PrimToEnum falls back to the number's text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.Converter;

internal class VariableConverter : Node
{
    /// <summary>
    /// Scanned in dictionary enumeration order, and the first range holding the value decides, so
    /// overlapping ranges resolve to whichever comes first.
    /// </summary>
    private readonly Dictionary<Range<double>, PrimToConvDelegate> primToConvDelegates = new();
    private readonly Dictionary<Range<double>, ConvToPrimDelegate> convToPrimDelegates = new();
    private readonly ValueMap valueMap = new ValueMap();

    internal void AddConverter(ValueMapItem item)
    {
        valueMap.Add(item);
    }

    /// <summary>
    /// The expression text is compiled, or fetched from the shared cache, with syntax checking on.
    /// Any type other than the two directions throws ArgumentException.
    /// </summary>
    internal void AddConverter(ValueFunction valueFunction)
    {
        switch (valueFunction.ValueFunctionType)
        {
            case ValueFunctionType.ConvToPrim:
                ConverterDelegateCreator.GetConvToPrimDelegates(valueFunction.Expression, valueFunction.Range, convToPrimDelegates, checkSyntax: true);
                break;
            case ValueFunctionType.PrimToConv:
                ConverterDelegateCreator.GetPrimToConvDelegates(valueFunction.Expression, valueFunction.Range, primToConvDelegates, checkSyntax: true);
                break;
            default:
                throw new ArgumentException("Unknown value function type", nameof(valueFunction));
        }
    }

    /// <summary>
    /// Primitive to Conventional
    /// </summary>
    /// <param name="primValue">Value to convert</param>
    /// <param name="pathFunc">Path used for error messages</param>
    /// <returns></returns>
    /// <exception cref="ArgumentOutOfRangeException">thrown when conversion does not succeed</exception>
    public double PrimToConv(double primValue, Func<string> pathFunc)
    {
        // Null means neither the value map nor any range accepted the value.
        var value = TryPrimToConv(primValue);
        if (value.HasValue)
        {
            return value.Value;
        }

        // The path is built only on failure, so callers pay for it only when an error is raised.
        var memItem = pathFunc();
        throw new ArgumentOutOfRangeException(nameof(primValue), $"Primitive value for the field '{memItem}' does not fall within the allowed range(s) of the memory map.");
    }

    /// <summary>
    /// Try convert from primitive to Conventional
    /// </summary>
    /// <param name="primValue">Value to convert</param>
    /// <returns>Conventional value</returns>
    public double? TryPrimToConv(double primValue)
    {
        // Runs the same map and range checks that follow, so an invalid value returns null before
        // any delegate is called.
        if (!IsPrimValueValid(primValue))
        {
            return null;
        }
        if (valueMap.ContainsPrimValue(primValue))
        {
            return valueMap.ConvertPrimToConv(primValue);
        }

        foreach (var delegateValue in primToConvDelegates)
        {
            // The snapped value is written back and carries into later iterations. For example,
            // with range [0, 10], the value 10.000004 becomes 10 and that delegate receives 10.
            primValue = TrimIfVeryCloseToRange(primValue, delegateValue.Key.MinValue, delegateValue.Key.MaxValue);
            if (primValue >= delegateValue.Key.MinValue && primValue <= delegateValue.Key.MaxValue)
            {
                return delegateValue.Value(primValue);
            }
        }
        return default(double?);
    }



    /// <summary>
    /// Conventional to Primitive
    /// </summary>
    /// <param name="convValue">Value to convert</param>
    /// <param name="pathFunc">Path used for error messages</param>
    /// <returns>returns converted value</returns>
    /// <exception cref="ArgumentOutOfRangeException">thrown when conversion does not succeed</exception>
    public double ConvToPrim(double convValue, Func<string> pathFunc)
    {
        // Unlike the primitive direction, there is no separate validity pass: the map is tried,
        // then the ranges, then an exception is thrown.
        if (valueMap.ContainsConvValue(convValue))
        {
            return valueMap.ConvertConvToPrim(convValue);
        }

        foreach (var delegateValue in convToPrimDelegates)
        {
            convValue = TrimIfVeryCloseToRange(convValue, delegateValue.Key.MinValue, delegateValue.Key.MaxValue);
            if (convValue >= delegateValue.Key.MinValue && convValue <= delegateValue.Key.MaxValue)
            {
                return delegateValue.Value(convValue);
            }
        }

        // The message lists the map's conventional values and the conv-to-prim ranges, with the
        // value after any snapping.
        var message = CreateExceptionMessage(convValue, pathFunc, valueMap.GetDestinctConvValues(), convToPrimDelegates.Keys, nameof(convToPrimDelegates));

        throw new ArgumentOutOfRangeException(nameof(convValue), message);
    }

    private static double TrimIfVeryCloseToRange(double value, double min, double max)
    {
        // Snaps only values outside the range that lie within the 0.00001 tolerance. For example,
        // with min 0, the value -0.000003 becomes 0, while -0.01 is returned unchanged and then
        // fails the range test.
        if (value < min && ValueMap.IsEqual(value, min))
        {
            return min;
        }
        if (value > max && ValueMap.IsEqual(value, max))
        {
            return max;
        }
        return value;
    }

    internal string PrimToEnum(double primValue)
    {
        var value = TryPrimToEnum(primValue);

        // Unmapped but valid numbers, and invalid ones, become invariant text, so 3.5 gives "3.5".
        return value ?? primValue.ToString(CultureInfo.InvariantCulture);
    }

    internal string? TryPrimToEnum(double primValue)
    {
        if (!IsPrimValueValid(primValue))
        {
            return null;
        }

        // A value accepted only by a delegate range has no enum name, so null is returned.
        if (!valueMap.ContainsPrimValue(primValue))
        {
            return null;
        }

        return valueMap.ConvertPrimToEnum(primValue);
    }

    internal double EnumToPrim(string enumValue, Func<string> pathFunc)
    {
        // Exact, case-sensitive check; only then does the case-insensitive lookup run.
        if (valueMap.ContainsEnumValue(enumValue))
        {
            return valueMap.ConvertEnumToPrim(enumValue);
        }

        //
        // need to support this when primitive type is text
        // across services
        //
        if (!double.TryParse(enumValue, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out var primValue))
        {
            // Reached when the text is neither a known name nor an invariant-culture number; the
            // path is built only for this message.
            var memItem = pathFunc();
            throw new ArgumentException("The enum value is not defined for the variable '" + memItem + "' and the passed value does not translate in a valid string representation of the primValue", nameof(enumValue));
        }

        // A numeric text must still be a valid primitive value, either mapped or inside a
        // prim-to-conv range, or ArgumentOutOfRangeException is thrown.
        CheckPrimValueValid(primValue, pathFunc);

        return primValue;
    }

    internal void CheckPrimValueValid(double primValue, Func<string> pathFunc)
    {
        if (IsPrimValueValid(primValue))
        {
            return;
        }

        // The message lists the map's primitive values and the prim-to-conv ranges.
        var message = CreateExceptionMessage(primValue, pathFunc, valueMap.GetDestinctPrimValues(), primToConvDelegates.Keys, nameof(primToConvDelegates));

        throw new ArgumentOutOfRangeException(nameof(primValue), message);
    }

    internal bool IsPrimValueValid(double primValue)
    {
        // A value counts as valid if it is in the value map or inside any prim-to-conv range after
        // snapping; conv-to-prim ranges play no part.
        if (valueMap.ContainsPrimValue(primValue))
        {
            return true;
        }

        foreach (var delegateValue in primToConvDelegates)
        {
            primValue = TrimIfVeryCloseToRange(primValue, delegateValue.Key.MinValue, delegateValue.Key.MaxValue);
            if (primValue >= delegateValue.Key.MinValue && primValue <= delegateValue.Key.MaxValue)
            {
                return true;
            }
        }

        return false;
    }

    private static string CreateExceptionMessage(double value, Func<string> pathFunc, IEnumerable<double> destinctValues, IEnumerable<Range<double>> delegates, string delegateName)
    {
        var memItem = pathFunc();
        var val = string.Join(", ", destinctValues);
        var ranges = string.Join(", ", delegates.Select(k => $"Min: {k.MinValue} Max: {k.MaxValue}"));
        // Numbers in the message are formatted with the current culture, unlike the invariant
        // parsing used elsewhere in this class.
        var message = $"The value of the variable '{memItem}' is not within the allowed range of memory map." +
            $"\r\nThe current value is '{value}'." +
            $"\r\nThe allowed values are:" +
            $"\r\nValueMap -0 '{val}'" +
            $"\r\n{delegateName} - '{ranges}'.";
        return message;
    }

    internal IEnumerable<double> GetDestinctPrimValues()
    {
        return valueMap.GetDestinctPrimValues();
    }

    internal Range<double>[] GetPrimToConvRanges()
    {
        // Returned in dictionary enumeration order, the same order used when scanning for a
        // matching range.
        return primToConvDelegates.Select(converterFunction => converterFunction.Key)
                                  .ToArray();
    }
}
