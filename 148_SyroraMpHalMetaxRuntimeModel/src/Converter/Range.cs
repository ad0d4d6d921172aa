/*
 * Mutable pair of bounds; nothing enforces MinValue <= MaxValue, and equality is by reference.
 */
using System;

namespace Syrora.MpHal.MetaxRuntimeModel.Converter;

public class Range<T> where T : IComparable<T>
{
    public T MinValue { get; set; }
    public T MaxValue { get; set; }

    public Range(T minValue, T maxValue)
    {
        this.MinValue = minValue;
        this.MaxValue = maxValue;
    }
}
