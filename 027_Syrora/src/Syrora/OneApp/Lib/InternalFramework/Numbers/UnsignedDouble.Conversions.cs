/*
 * Converts between UnsignedDouble and the generic math number types. Incoming values are turned
 * into a double and negatives are either rejected or clamped to zero; outgoing helpers forward to
 * the target type's Create methods, and the small helpers forward INumberBase static members.
 */
using System.Numerics;

namespace Syrora.OneApp.Lib.InternalFramework.Numbers;

/// Generic number conversions: values go through double, the stored representation.
public sealed partial class UnsignedDouble
{
    /// <summary>
    /// Example: -3 throws NegativeOverflowException after the double conversion, 2.5 gives 2.5. It
    /// returns true or throws, never false, and NaN passes the &lt; 0 test because comparisons with
    /// NaN are false.
    /// </summary>
    public static bool TryConvertFromChecked<TOther>(TOther value, out UnsignedDouble result) where TOther : INumberBase<TOther>
    {
        var converted = double.CreateChecked(value);
        if (converted < 0)
        {
            throw NegativeOverflowException;
        }

        result = new UnsignedDouble(converted);
        return true;
    }

    public static bool TryConvertFromSaturating<TOther>(TOther value, out UnsignedDouble result) where TOther : INumberBase<TOther>
    {
        // Negatives clamp to zero rather than throwing: -7 becomes Math.Max(0, -7.0) = 0.
        result = new UnsignedDouble(Math.Max(0, double.CreateSaturating(value)));
        return true;
    }

    public static bool TryConvertFromTruncating<TOther>(TOther value, out UnsignedDouble result) where TOther : INumberBase<TOther>
    {
        result = new UnsignedDouble(Math.Max(0, double.CreateTruncating(value)));
        return true;
    }

    /// <summary>
    /// The outgoing helpers return true or throw, following TOther's own rules; CreateChecked
    /// throws OverflowException when the value does not fit TOther.
    /// </summary>
    private static bool TryConvertToCheckedOf<TOther, TSelf>(TSelf value, out TOther result)
        where TOther : INumberBase<TOther> where TSelf : INumberBase<TSelf>
    {
        result = TOther.CreateChecked(value);
        return true;
    }

    private static bool TryConvertToSaturatingOf<TOther, TSelf>(TSelf value, out TOther result)
        where TOther : INumberBase<TOther> where TSelf : INumberBase<TSelf>
    {
        result = TOther.CreateSaturating(value);
        return true;
    }

    private static bool TryConvertToTruncatingOf<TOther, TSelf>(TSelf value, out TOther result)
        where TOther : INumberBase<TOther> where TSelf : INumberBase<TSelf>
    {
        result = TOther.CreateTruncating(value);
        return true;
    }

    /// <summary>
    /// For example, GetRadix&lt;double&gt;() returns 2.
    /// </summary>
    private static int GetRadix<T>() where T : INumberBase<T> => T.Radix;

    private static bool IsCanonicalOf<T>(T value) where T : INumberBase<T> => T.IsCanonical(value);

    private static bool IsComplexNumberOf<T>(T value) where T : INumberBase<T> => T.IsComplexNumber(value);

    private static bool IsImaginaryNumberOf<T>(T value) where T : INumberBase<T> => T.IsImaginaryNumber(value);

    private static bool IsZeroOf<T>(T value) where T : INumberBase<T> => T.IsZero(value);
}
