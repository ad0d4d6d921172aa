/*
 * Wraps a double kept at zero or above and implements IUnsignedNumber, so generic numeric code can
 * use it. The private constructor is reached only through the constants, the operators and Parse
 * or TryParse. Subtraction, decrement, negation and parsing clamp or reject negatives, while
 * addition, multiplication and division pass the IEEE result straight through. Instances compare
 * by value, and the unchecked operators saturate at Zero where the checked ones throw
 * OverflowException.
 */
using System.Numerics;

namespace Syrora.OneApp.Lib.InternalFramework.Numbers;

/// Represents an IEEE 64-bit unsigned, double-precision floating-point value.
public sealed partial class UnsignedDouble :
    IUnsignedNumber<UnsignedDouble>, IEquatable<UnsignedDouble>, IComparable, IComparable<UnsignedDouble>
{
    /// <summary>
    /// The wrapped value; equality, hashing, comparison and formatting all delegate to it.
    /// </summary>
    private readonly double _value;

    /// <summary>
    /// Does no range check itself, so each caller must pass a value not below zero.
    /// </summary>
    private UnsignedDouble(double value)
    {
        _value = value;
    }

    /// <summary>
    /// Matches Equals, which compares the wrapped doubles, so equal values hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return _value.GetHashCode();
    }

    /// <summary>
    /// Uses double.Equals, which, unlike ==, treats NaN as equal to NaN.
    /// </summary>
    public bool Equals(UnsignedDouble? other)
    {
        if (other is null)
        {
            return false;
        }

        return _value.Equals(other._value);
    }

    /// <summary>
    /// Reference check first, then the typed Equals; any object that is not an UnsignedDouble,
    /// boxed doubles included, is unequal.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        return obj is UnsignedDouble unsignedDouble && Equals(unsignedDouble);
    }

    public string ToString(string format, IFormatProvider formatProvider)
    {
        return _value.ToString(format, formatProvider);
    }

    public bool TryFormat(Span<char> destination, out int charsWritten, ReadOnlySpan<char> format, IFormatProvider provider)
    {
        return _value.TryFormat(destination, out charsWritten, format, provider);
    }

    #region Unsigned Specific Operators

    /// <summary>
    /// No overflow check: MaxValue + MaxValue gives an instance wrapping positive infinity.
    /// </summary>
    public static UnsignedDouble operator +(UnsignedDouble left, UnsignedDouble right)
    {
        return new UnsignedDouble(left._value + right._value);
    }

    /// <summary>
    /// Saturates through unchecked subtraction: decrementing 0.5 gives 0.5 - 1 = -0.5, which clamps
    /// to Zero.
    /// </summary>
    public static UnsignedDouble operator --(UnsignedDouble value)
    {
        return value - One;
    }

    /// <summary>
    /// Goes through checked subtraction, so decrementing 0.5 throws OverflowException instead of
    /// clamping.
    /// </summary>
    public static UnsignedDouble operator checked --(UnsignedDouble value)
    {
        return checked(value - One);
    }

    /// <summary>
    /// Follows IEEE division: Zero / Zero wraps NaN and One / Zero wraps positive infinity; nothing
    /// throws.
    /// </summary>
    public static UnsignedDouble operator /(UnsignedDouble left, UnsignedDouble right)
    {
        return new UnsignedDouble(left._value / right._value);
    }

    /// <summary>
    /// Compares the wrapped doubles with lifted nullable equality: two nulls are equal, a null
    /// against a value is not, and NaN is never equal to NaN here, unlike Equals.
    /// </summary>
    public static bool operator ==(UnsignedDouble? left, UnsignedDouble? right)
    {
        return left?._value == right?._value;
    }

    public static bool operator !=(UnsignedDouble? left, UnsignedDouble? right)
    {
        return left?._value != right?._value;
    }

    public static UnsignedDouble operator ++(UnsignedDouble value)
    {
        return value + One;
    }

    public static UnsignedDouble operator *(UnsignedDouble left, UnsignedDouble right)
    {
        return new UnsignedDouble(left._value * right._value);
    }

    /// <summary>
    /// Clamps instead of going negative: 3 - 5 gives -2, below MinValue (0), so Zero is returned; 5
    /// - 3 gives 2.
    /// </summary>
    public static UnsignedDouble operator -(UnsignedDouble left, UnsignedDouble right)
    {
        double resultValue = left._value - right._value;
        return resultValue < MinValue._value
            ? Zero
            : new UnsignedDouble(resultValue);
    }

    /// <summary>
    /// Used in checked contexts: 3 - 5 throws OverflowException instead of clamping.
    /// </summary>
    public static UnsignedDouble operator checked -(UnsignedDouble left, UnsignedDouble right)
    {
        double resultValue = left._value - right._value;
        return resultValue < MinValue._value
            ? throw new OverflowException("UnsignedDouble cannot represent negative values")
            : new UnsignedDouble(resultValue);
    }

    /// <summary>
    /// Negating gives zero or a negative, so the unchecked form always saturates to Zero.
    /// </summary>
    public static UnsignedDouble operator -(UnsignedDouble value)
    {
        return Zero;
    }

    /// <summary>
    /// Only Zero can be negated without leaving the range; any other value throws.
    /// </summary>
    public static UnsignedDouble operator checked -(UnsignedDouble value)
    {
        return value == Zero
            ? Zero
            : throw new OverflowException("UnsignedDouble cannot represent negative values");
    }

    public static UnsignedDouble operator +(UnsignedDouble value)
    {
        return value;
    }

    /// <summary>
    /// Lets an instance be used wherever a double is expected; a null reference converts to 0.
    /// </summary>
    public static implicit operator double(UnsignedDouble? d)
    {
        return d?._value ?? 0;
    }

    /// <summary>
    /// Values are never negative, so the absolute value is the value itself.
    /// </summary>
    public static UnsignedDouble Abs(UnsignedDouble value)
    {
        return value;
    }

    /// <summary>
    /// The classification methods from here pass the wrapped double to double-based helpers.
    /// </summary>
    public static bool IsCanonical(UnsignedDouble value)
    {
        return IsCanonicalOf<double>(value._value);
    }

    public static bool IsComplexNumber(UnsignedDouble value)
    {
        return IsComplexNumberOf<double>(value._value);
    }

    public static bool IsEvenInteger(UnsignedDouble value)
    {
        return double.IsEvenInteger(value._value);
    }

    public static bool IsFinite(UnsignedDouble value)
    {
        return double.IsFinite(value._value);
    }

    public static bool IsImaginaryNumber(UnsignedDouble value)
    {
        return IsImaginaryNumberOf<double>(value._value);
    }

    public static bool IsInfinity(UnsignedDouble value)
    {
        return double.IsInfinity(value._value);
    }

    public static bool IsInteger(UnsignedDouble value)
    {
        return double.IsInteger(value._value);
    }

    public static bool IsNaN(UnsignedDouble value)
    {
        return double.IsNaN(value._value);
    }

    /// <summary>
    /// Negatives are kept out, so this and IsNegativeInfinity return false without reading the
    /// value.
    /// </summary>
    public static bool IsNegative(UnsignedDouble value)
    {
        return false;
    }

    public static bool IsNegativeInfinity(UnsignedDouble value)
    {
        return false;
    }

    public static bool IsNormal(UnsignedDouble value)
    {
        return double.IsNormal(value._value);
    }

    public static bool IsOddInteger(UnsignedDouble value)
    {
        return double.IsOddInteger(value._value);
    }

    /// <summary>
    /// Any value that IsZero does not accept counts as positive.
    /// </summary>
    public static bool IsPositive(UnsignedDouble value)
    {
        return !IsZero(value);
    }

    public static bool IsPositiveInfinity(UnsignedDouble value)
    {
        return double.IsPositiveInfinity(value._value);
    }

    public static bool IsRealNumber(UnsignedDouble value)
    {
        return double.IsRealNumber(value._value);
    }

    public static bool IsSubnormal(UnsignedDouble value)
    {
        return double.IsSubnormal(value._value);
    }

    public static bool IsZero(UnsignedDouble value)
    {
        return IsZeroOf<double>(value._value);
    }

    /// <summary>
    /// Magnitude equals value here, so these use the CompareTo-based operators; double.CompareTo
    /// orders NaN below every number, so MaxMagnitude(NaN, One) returns One and MinMagnitude(NaN,
    /// One) returns NaN.
    /// </summary>
    public static UnsignedDouble MaxMagnitude(UnsignedDouble x, UnsignedDouble y)
    {
        if (x > y)
        {
            return x;
        }

        return y;
    }

    public static UnsignedDouble MaxMagnitudeNumber(UnsignedDouble x, UnsignedDouble y)
    {
        if (x <= y && !IsNaN(x))
        {
            return y;
        }

        return x;
    }

    public static UnsignedDouble MinMagnitude(UnsignedDouble x, UnsignedDouble y)
    {
        if (x < y)
        {
            return x;
        }

        return y;
    }

    public static UnsignedDouble MinMagnitudeNumber(UnsignedDouble x, UnsignedDouble y)
    {
        if (x >= y && !IsNaN(x))
        {
            return y;
        }

        return x;
    }

    /// <summary>
    /// Parses as a double, then rejects anything below zero with OverflowException; text that is
    /// not a number throws double.Parse's FormatException. The other Parse overloads take the same
    /// steps.
    /// </summary>
    public static UnsignedDouble Parse(string s, IFormatProvider? provider)
    {
        double result = double.Parse(s, provider);
        return result < MinValue._value
            ? throw NegativeOverflowException
            : new UnsignedDouble(result);
    }

    public static UnsignedDouble Parse(ReadOnlySpan<char> s, IFormatProvider? provider)
    {
        double result = double.Parse(s, provider);
        return result < MinValue._value
            ? throw NegativeOverflowException
            : new UnsignedDouble(result);
    }

    public static UnsignedDouble Parse(
        ReadOnlySpan<char> s,
        System.Globalization.NumberStyles style,
        IFormatProvider? provider)
    {
        double result = double.Parse(s, style, provider);
        return result < MinValue._value
            ? throw NegativeOverflowException
            : new UnsignedDouble(result);
    }

    public static UnsignedDouble Parse(
        string s,
        System.Globalization.NumberStyles style,
        IFormatProvider? provider)
    {
        double result = double.Parse(s, style, provider);
        return result < MinValue._value
            ? throw NegativeOverflowException
            : new UnsignedDouble(result);
    }

    /// <summary>
    /// A failed parse leaves parsedValue at 0, so result is Zero and false is returned; a negative input
    /// also gives Zero and false.
    /// </summary>
    public static bool TryParse(string? s, IFormatProvider? provider, out UnsignedDouble result)
    {
        bool isParsed = double.TryParse(s, provider, out double parsedValue);
        if (parsedValue < MinValue._value)
        {
            result = Zero;
            return false;
        }

        result = new UnsignedDouble(parsedValue);
        return isParsed;
    }

    /// <summary>
    /// Behaves as the string overload above.
    /// </summary>
    public static bool TryParse(ReadOnlySpan<char> s, IFormatProvider? provider, out UnsignedDouble result)
    {
        bool isParsed = double.TryParse(s, provider, out double parsedValue);
        if (parsedValue < MinValue._value)
        {
            result = Zero;
            return false;
        }

        result = new UnsignedDouble(parsedValue);
        return isParsed;
    }

    public static bool TryParse(
        ReadOnlySpan<char> s,
        System.Globalization.NumberStyles style,
        IFormatProvider? provider,
        out UnsignedDouble result)
    {
        // Same steps as the overloads without a style, but a negative input sets result to
        // MinValue, which is also Zero.
        bool isParsed = double.TryParse(s, style, provider, out double parsedValue);
        if (parsedValue < MinValue._value)
        {
            result = MinValue;
            return false;
        }

        result = new UnsignedDouble(parsedValue);
        return isParsed;
    }

    public static bool TryParse(
        string? s,
        System.Globalization.NumberStyles style,
        IFormatProvider? provider,
        out UnsignedDouble result)
    {
        bool isParsed = double.TryParse(s, style, provider, out double parsedValue);
        if (parsedValue < MinValue._value)
        {
            result = MinValue;
            return false;
        }

        result = new UnsignedDouble(parsedValue);
        return isParsed;
    }

    /// <summary>
    /// These three conversions hand the wrapped double to helpers that convert it to TOther under
    /// checked, saturating or truncating rules.
    /// </summary>
    public static bool TryConvertToChecked<TOther>(UnsignedDouble value, out TOther result) where TOther : INumberBase<TOther>
    {
        return TryConvertToCheckedOf<TOther, double>(value._value, out result);
    }

    public static bool TryConvertToSaturating<TOther>(UnsignedDouble value, out TOther result) where TOther : INumberBase<TOther>
    {
        return TryConvertToSaturatingOf<TOther, double>(value._value, out result);
    }

    public static bool TryConvertToTruncating<TOther>(UnsignedDouble value, out TOther result) where TOther : INumberBase<TOther>
    {
        return TryConvertToTruncatingOf<TOther, double>(value._value, out result);
    }

    public static int Radix => GetRadix<double>();

    /// <summary>
    /// Zero, One and MaxValue build a new instance on each read, so two reads are equal by value
    /// but not the same reference.
    /// </summary>
    public static UnsignedDouble Zero => new(0);

    public static UnsignedDouble One => new(1);

    public static UnsignedDouble MaxValue => new(double.MaxValue);

    /// <summary>
    /// The lower bound that subtraction and parsing compare against.
    /// </summary>
    public static UnsignedDouble MinValue => Zero;

    public static UnsignedDouble AdditiveIdentity => Zero;

    public static UnsignedDouble MultiplicativeIdentity => One;

    /// <summary>
    /// Builds a fresh exception on each access, so every throw gets its own instance.
    /// </summary>
    private static OverflowException NegativeOverflowException =>
        new("UnsignedDouble cannot represent negative values");

    #endregion

    #region CompareTo

    /// <summary>
    /// The same instance compares equal before any value check, any instance sorts after null, and
    /// otherwise double.CompareTo decides, which puts NaN first.
    /// </summary>
    public int CompareTo(UnsignedDouble? other)
    {
        if (ReferenceEquals(this, other))
        {
            return 0;
        }

        return other is null ? 1 : _value.CompareTo(other._value);
    }

    /// <summary>
    /// Another UnsignedDouble goes to the typed overload; anything else goes to
    /// double.CompareTo(object), which returns 1 for null, compares boxed doubles by value and
    /// throws ArgumentException for other types.
    /// </summary>
    public int CompareTo(object? obj)
    {
        return obj is not UnsignedDouble unsigned
            ? _value.CompareTo(obj)
            : CompareTo(unsigned);
    }

    /// <summary>
    /// All four ordering operators go through CompareTo, so NaN &lt; Zero is true here, although
    /// &lt; on plain doubles is false for NaN.
    /// </summary>
    public static bool operator >(UnsignedDouble left, UnsignedDouble right)
    {
        return left.CompareTo(right) > 0;
    }

    public static bool operator >=(UnsignedDouble left, UnsignedDouble right)
    {
        return left.CompareTo(right) >= 0;
    }

    public static bool operator <(UnsignedDouble left, UnsignedDouble right)
    {
        return left.CompareTo(right) < 0;
    }

    public static bool operator <=(UnsignedDouble left, UnsignedDouble right)
    {
        return left.CompareTo(right) <= 0;
    }

    #endregion
}
