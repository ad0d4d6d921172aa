/*
 * Converts between double values and the raw unsigned words of integer and fixed-point primitives.
 * Each primitive is described by a word length Wl, an integer word length Iwl, an exponent width
 * Ewl and a sign encoding (Us unsigned, Tc two's complement). ToRawValue rounds to the nearest
 * step of 2^-(Wl-Iwl), saturates into the MinValue..MaxValue range, scales to an integer and masks
 * it to Wl bits. ToPrimValue reverses this by checking the bits, sign-extending and scaling back.
 * ValueOverflows and LossOfPrecision reuse the same rounding and saturation steps to report what a
 * conversion would lose.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Util;

internal static class PrimitiveExtensions
{
    /// <summary>
    /// Tolerance used by ValueOverflows and LossOfPrecision, so tiny differences left by
    /// floating-point arithmetic are not reported.
    /// </summary>
    private const double DeltaD = 1e-06;

    /// <summary>
    /// Entry n has the lowest n+1 bits set, so a primitive's mask is looked up at index Wl - 1.
    /// </summary>
    private static readonly uint[] MaskList =
    [
        0x1,
        0x3,
        0x7,
        0xF,
        0x1F,
        0x3F,
        0x7F,
        0xFF,
        0x1FF,
        0x3FF,
        0x7FF,
        0xFFF,
        0x1FFF,
        0x3FFF,
        0x7FFF,
        0xFFFF,
        0x1FFFF,
        0x3FFFF,
        0x7FFFF,
        0xFFFFF,
        0x1FFFFF,
        0x3FFFFF,
        0x7FFFFF,
        0xFFFFFF,
        0x1FFFFFF,
        0x3FFFFFF,
        0x7FFFFFF,
        0xFFFFFFF,
        0x1FFFFFFF,
        0x3FFFFFFF,
        0x7FFFFFFF,
        0xFFFFFFFF
    ];

    public static uint GetMask(this Primitive primitive, int wordOffset = 0)
    {
        // Example: Wl = 5 and wordOffset = 3 give 0x1F << 3 = 0xF8. A Wl outside 1..32 indexes
        // past the table and throws.
        return MaskList[primitive.Wl - 1] << wordOffset;
    }

    public static bool IsBoolean(this Primitive primitive)
    {
        return primitive.Wl == 1;
    }

    public static bool IsInteger(this Primitive primitive)
    {
        // Every bit is an integer bit, so there are no fractional bits and the step between values
        // is 1.
        return primitive.Iwl == primitive.Wl;
    }

    public static bool IsUnsignedInteger(this Primitive primitive)
    {
        return primitive.IsInteger() && primitive.Sign == SignEncoding.Us;
    }

    public static bool IsSignedInteger(this Primitive primitive)
    {
        return primitive.IsInteger() && primitive.Sign == SignEncoding.Tc;
    }

    private static bool IsFixedPoint(this Primitive primitive)
    {
        // Fractional bits exist (Wl > Iwl) and there is no exponent field.
        return primitive.Ewl == 0 && primitive.Wl > primitive.Iwl;
    }

    public static bool IsFloatingPoint(this Primitive primitive)
    {
        return primitive.Ewl == 8 || primitive.Ewl == 11 || primitive.Ewl != 0;
    }

    public static double MinValue(this Primitive primitive)
    {
        if (!(primitive.IsInteger() || primitive.IsFixedPoint()))
        {
            throw new InvalidOperationException("Only integer and fixed point primitive types is supported");
        }

        if (primitive.Sign == SignEncoding.Us)
        {
            return UnsignedMinValue();
        }

        if (primitive.Sign == SignEncoding.Tc)
        {
            // For two's complement the lowest value is -2^(Iwl-1), e.g. Iwl = 4 gives -8 whatever
            // the fraction width.
            return SignedMinValue(primitive.Iwl);
        }

        throw new InvalidOperationException($"Unknown signing: {primitive.Sign}");
    }

    public static double MaxValue(this Primitive primitive)
    {
        if (!(primitive.IsInteger() || primitive.IsFixedPoint()))
        {
            throw new InvalidOperationException("Only integer and fixed point primitive types is supported");
        }

        double res;
        switch (primitive.Sign)
        {
            case SignEncoding.Us:
                res = UnsignedMaxValue(primitive.Wl);
                break;
            case SignEncoding.Tc:
                res = SignedMaxValue(primitive.Wl);
                break;
            default:
                throw new InvalidOperationException($"Unknown signing: {primitive.Sign}");
        }

        if (primitive.Wl != primitive.Iwl)
        {
            // The integer maximum of the whole word is scaled down by the fraction bits; for
            // signed Wl = 8, Iwl = 4 that is 127 / 16 = 7.9375.
            res *= Math.Pow(2, -(primitive.Wl - primitive.Iwl));
        }

        return res;
    }

    private static double RoundInfPrim(this Primitive primitive, double value)
    {
        if (!(primitive.IsFixedPoint() || primitive.IsInteger()))
        {
            throw new InvalidOperationException("Unsupported primitive type");
        }

        int decimalPlaces = primitive.Wl - primitive.Iwl;
        double newDecimal;
        if (value >= 0)
        {
            // Rounds half away from zero to a multiple of 2^-(Wl-Iwl). With four fractional bits,
            // -1.3 becomes Ceiling(-20.8 - 0.5) = -21 and then -21 / 16 = -1.3125; with none, 2.5
            // becomes 3 and -2.5 becomes -3.
            newDecimal = Math.Floor(value * Math.Pow(2, decimalPlaces) + 0.5);
        }
        else
        {
            newDecimal = Math.Ceiling(value * Math.Pow(2, decimalPlaces) - 0.5);
        }

        newDecimal *= Math.Pow(2, -decimalPlaces);
        return newDecimal;
    }

    private static double Saturate(this Primitive primitive, double value)
    {
        if (!(primitive.IsInteger() || primitive.IsFixedPoint()))
        {
            throw new InvalidOperationException("Unsupported primitive type");
        }

        // MaxValue and MinValue are recomputed for each comparison, and each call validates the
        // primitive again.
        if (value > primitive.MaxValue()) return primitive.MaxValue();
        if (value < primitive.MinValue()) return primitive.MinValue();
        return value;
    }

    private static uint PackToChipFormat(this Primitive primitive, uint value)
    {
        switch (primitive.Sign)
        {
            case SignEncoding.Tc:
                // Negative values arrive with all 32 bits of their two's complement set, so the
                // mask keeps only the low Wl bits, e.g. -21 for Wl = 8 becomes 0xEB.
                return value & primitive.GetMask();
            case SignEncoding.Us:
                return value;
        }

        throw new InvalidOperationException("Unknown primitive sign");
    }

    private static long UnpackFromChipFormat(this Primitive primitive, long raw)
    {
        // Raw words with any bit set above Wl are rejected instead of being masked.
        if ((raw & ~primitive.GetMask()) != 0)
        {
            throw new InvalidOperationException("Bits set outside the legal area");
        }

        switch (primitive.Sign)
        {
            case SignEncoding.Tc:
            {
                var sign = -1;
                long value;
                // The top bit of the Wl-bit field is the sign bit; when it is set the magnitude
                // comes from AbsTwosComplement and is negated, which sign-extends the field.
                if ((raw & (1L << (primitive.Wl - 1))) != 0)
                {
                    sign = -1;
                    value = AbsTwosComplement(raw, primitive.Wl);
                }
                else
                {
                    sign = 1;
                    value = raw;
                }

                return value * sign;
            }
            case SignEncoding.Us:
                return raw & primitive.GetMask();
        }

        throw new InvalidOperationException("Unknown primitive sign");
    }

    private static long AbsTwosComplement(long value, int wl)
    {
        // If the represented value is positive, return the lower bits 
        if ((value & (1L << (wl - 1))) == 0)
        {
            return value & ((1L << wl) - 1);
        }

        // Else if the value is negative find the absolute value:
        long res = 0;
        var flip = false;
        // Finds the magnitude of a negative Wl-bit value by copying the bits up to and including
        // the lowest set bit and inverting every higher bit. Example with Wl = 4 and 0b1100 (-4):
        // bits 0 and 1 are clear and skipped, bit 2 is the first set bit and is added, bit 3 is
        // set after the flip and dropped, giving 4.
        for (var i = 0; i < wl; i++)
        {
            var bitPos = 1L << i;
            if ((bitPos & value) > 0)
            {
                if (!flip)
                {
                    res += bitPos;
                    flip = true;
                }
            }
            else if (flip)
            {
                res += bitPos;
            }
        }

        return res;
    }

    public static uint ToRawValue(this Primitive primitive, double value)
    {
        if (!(primitive.IsFixedPoint() || primitive.IsInteger()))
        {
            throw new InvalidOperationException("Unsupported primitive type");
        }

        double newDecimal = primitive.RoundInfPrim(value);
        double newDecimalSaturated = primitive.Saturate(newDecimal);
        // The scale is 2 to the number of fractional bits, so multiplying turns the saturated
        // value into the integer the word stores.
        var scaleFactor = (uint)Math.Pow(2, primitive.Wl - primitive.Iwl);

        double val = scaleFactor * newDecimalSaturated;
        // Truncates toward zero; the value is already a multiple of the step, so this only removes
        // floating-point residue.
        uint evenIfNaN = (val >= 0 ? Math.Floor(val) : Math.Ceiling(val)).CastToUint();

        return primitive.PackToChipFormat(evenIfNaN);
    }

    private static uint CastToUint(this double value)
    {
        if (value > 0)
        {
            return (uint)value;
        }

        // Negative doubles go through int so the result carries their two's complement bit
        // pattern, e.g. -21 becomes 0xFFFFFFEB before PackToChipFormat masks it.
        return (uint)(int)value;
    }

    public static bool ValueOverflows(this Primitive primitive, double value)
    {
        var roundedDecimal = primitive.RoundInfPrim(value);
        var saturatedRounded = primitive.Saturate(roundedDecimal);
        // True when saturation had to move the rounded value, i.e. it lies outside
        // MinValue..MaxValue.
        return Math.Abs(saturatedRounded - roundedDecimal) > DeltaD;
    }

    public static bool LossOfPrecision(this Primitive primitive, double value)
    {
        var roundedDecimal = primitive.RoundInfPrim(value);
        var newDecimal = value;
        // True when rounding to the primitive's step changes the value, e.g. 0.1 with four
        // fractional bits rounds to Floor(1.6 + 0.5) / 16 = 0.125.
        return Math.Abs(roundedDecimal - newDecimal) > DeltaD;
    }

    public static double ToPrimValue(this Primitive primitive, uint raw)
    {
        if (!(primitive.IsInteger() || primitive.IsFixedPoint()))
        {
            throw new InvalidOperationException("Unsupported primitive type");
        }

        long val = primitive.UnpackFromChipFormat(raw);
        int factor = (primitive.Wl - primitive.Iwl);
        // Example: Wl = 8, Iwl = 4 and raw 0xEB unpack to -21, and -21 * 2^-4 gives -1.3125,
        // matching the ToRawValue example.
        return Math.Pow(2, -factor) * val;
    }

    private static double UnsignedMinValue()
    {
        return 0;
    }

    private static double UnsignedMaxValue(int wl)
    {
        return Math.Pow(2, wl) - 1;
    }

    private static double SignedMinValue(int iwl)
    {
        return -Math.Pow(2, iwl - 1);
    }

    private static double SignedMaxValue(int wl)
    {
        return Math.Pow(2, wl - 1) - 1;
    }
}
