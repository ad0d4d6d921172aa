/*
 * Lookup table of primitive, conventional and enum triples with tolerant number matching. Add also
 * widens two running bounds, which let the Contains checks reject out-of-span numbers before
 * scanning. The Convert methods use First and assume a matching Contains call succeeded
 * beforehand.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.Converter;

internal class ValueMap()
{
    private HashSet<ValueMapItem> Elements { get; set; } = [];
    /// <summary>
    /// Starts inverted, so the first Add sets both bounds. While the map is empty, every number
    /// fails one bound and Contains returns false.
    /// </summary>
    private readonly Range<double> rangePrim = new Range<double>(double.MaxValue, double.MinValue);
    private readonly Range<double> rangeConv = new Range<double>(double.MaxValue, double.MinValue);

    public void Add(ValueMapItem item)
    {
        // Items are structs, so an item equal in all three fields is stored once, but the bounds
        // are updated either way.
        Elements.Add(item);
        if (item.PrimValue > rangePrim.MaxValue)
        {
            rangePrim.MaxValue = item.PrimValue;
        }

        if (item.PrimValue < rangePrim.MinValue)
        {
            rangePrim.MinValue = item.PrimValue;
        }

        if (item.ConvValue > rangeConv.MaxValue)
        {
            rangeConv.MaxValue = item.ConvValue;
        }

        if (item.ConvValue < rangeConv.MinValue)
        {
            rangeConv.MinValue = item.ConvValue;
        }
    }

    internal double ConvertConvToPrim(double convValue)
    {
        // First throws InvalidOperationException when nothing matches, so ConvertConvToPrim and
        // ConvertPrimToConv rely on ContainsConvValue or ContainsPrimValue succeeding first. When
        // several items match, the first found in the set's order wins.
        return 
        Elements
        .First(x=> IsEqual(x.ConvValue,convValue))
        .PrimValue;
    }

    internal double ConvertPrimToConv(double primValue)
    {
        return 
        Elements
        .First(x=> IsEqual(x.PrimValue,primValue))
        .ConvValue;
    }
    internal string ConvertPrimToEnum(double primValue)
    {
        return 
        Elements
        .First(x=> IsEqual(x.PrimValue,primValue))
        .EnumValue;
    }

    internal double ConvertEnumToPrim(string enumValue)
    {
        // Matches ignoring case, while ContainsEnumValue compares exactly, so a successful
        // Contains always finds an item here.
        return
        Elements
        .First(x => enumValue.Equals(x.EnumValue, StringComparison.OrdinalIgnoreCase))
        .PrimValue;
    }

    internal bool ContainsPrimValue(double primValue)
    {
        // Cheap span test before the linear scan. For example, with stored values 1 and 5, the
        // value 7 returns false at once.
        if ((primValue < rangePrim.MinValue) || (primValue > rangePrim.MaxValue))
        {
            return false;
        }

        return Elements.Any(valueMapItem => IsEqual(valueMapItem.PrimValue, primValue));
    }

    internal bool ContainsEnumValue(string enumValue)
    {
        return Elements.Any(valueMapItem => enumValue == valueMapItem.EnumValue);
    }

    internal bool ContainsConvValue(double convValue)
    {
        if ((convValue < rangeConv.MinValue) || (convValue > rangeConv.MaxValue))
        {
            return false;
        }

        return Elements.Any(valueMapItem => IsEqual(valueMapItem.ConvValue, convValue));
    }

    /// <summary>
    /// Despite the name, values repeat when several items share a primitive value but differ in
    /// other fields.
    /// </summary>
    internal IEnumerable<double> GetDestinctPrimValues()
    {
        return Elements.Select(e => e.PrimValue);
    }

    internal IEnumerable<double> GetDestinctConvValues()
    {
        return Elements.Select(e => e.ConvValue);
    }

    internal static bool IsEqual(double number1, double number2)
    {
        // Absolute tolerance of 0.00001: 2.000004 equals 2, while 2.00002 does not.
        return Math.Abs(number1 - number2) < 0.00001;
    }
}
