/*
 * Converts numbers between signed values and two's-complement bit fields whose width is given by a
 * mask. ShiftMask packs the mask's set bits into the low end, so only the count of set bits
 * matters, not their position. Values within 1e-11 of zero return 0 at once.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Expressions;

public static class ValueFunction
{
    private const double VERY_SMALL_NUMBER = 0.00000000001;

    public static double TC2Value(double value, uint notShiftedMask)
    {
        // For example, TC2Value(-1, 0x00F0) packs the mask to 0x000F, gets tmp 1, ~1 & 0xF = 0xE,
        // and returns 15. A positive 20 with the same mask returns 20 & 0xF = 4.
        var mask = ShiftMask(notShiftedMask);

        if (IsEqualDoubles(value, 0)) return 0;

        if (value < 0)
        {
            // Negative values are rounded to the nearest whole magnitude before bit inversion.
            var tmp = (uint)Math.Round(Math.Abs(value)); // to int
            tmp = (~tmp) & mask;
            return (tmp + 1d);
        }

        return ((uint)Math.Round(value)) & mask;
    }

    public static double Value2TC(double value, uint notShiftedMask)
    {
        var noOfBits = CountBits(notShiftedMask);
        var mask = ShiftMask(notShiftedMask);

        if (IsEqualDoubles(value, 0)) return 0;

        uint i;
        // The cast truncates any fractional part of the raw value.
        i = (uint)value;
        if (noOfBits == 0)
        {
            throw new ArgumentException("noOfBits can not be zero");
        }
        // The top bit of the packed field is the sign. For example, Value2TC(15, 0x00F0) has 4
        // bits and sign mask 8; 15 has it set, so i becomes 14, ~14 & 0xF = 1, and the result is
        // -1.
        var negativeMask = 1 << (noOfBits - 1);
        if ((i & negativeMask) > 0)
        {
            i--;
            i = (~i) & mask;
            return -1 * i;
        }

        return i & mask;
    }

    private static bool IsEqualDoubles(double val1, double val2)
    {
        return Math.Abs(val1 - val2) < VERY_SMALL_NUMBER;
    }

    /// <summary>
    /// Counts set bits over all 32 positions. The loop ends when the probe bit shifts out and
    /// becomes 0.
    /// </summary>
    private static byte CountBits(uint mask)
    {
        byte count = 0;
        uint startMask = 1;
        while (startMask != 0)
        {
            if (0 < (startMask & mask))
            {
                count++;
            }

            startMask = startMask << 1;
        }

        return count;
    }

    // Examples: A mask 0x01F0 will return 0x001F
    //           A mask 0x0060 will return 0x0003
    //           A mask 0x0000 will return 0x0000
    //           A mask 0xFFFF will return 0xFFFF
    private static uint ShiftMask(uint mask)
    {
        // Walks each bit of the mask from low to high, and each set bit found fills the next free
        // low bit of the result.
        uint returnMask = 0;
        uint newBitPosition = 1;

        uint startMask = 1;
        while (startMask != 0)
        {
            if (0 < (startMask & mask))
            {
                returnMask = returnMask | newBitPosition;
                newBitPosition = newBitPosition << 1;
            }

            startMask = startMask << 1;
        }

        return returnMask;
    }
}
