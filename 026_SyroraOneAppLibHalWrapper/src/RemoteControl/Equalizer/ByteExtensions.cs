using System.Linq;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer;

/// <summary>
/// Extensions methods for byte conversions.
/// </summary>
public static class ByteExtensions
{
    /// <summary>
    /// Converts a Value from -128 to 127 into 128 to 255.
    /// </summary>
    /// <param name="inputValue">The input value.</param>
    /// <returns>Converted Value.</returns>
    public static byte ToByte(this sbyte inputValue)
    {
        // Two's complement reinterpretation: -1 gives 255, -128 gives 128, and 0 to 127 stay
        // unchanged.
        var convertedValue = inputValue < 0 ? (byte)(255 + inputValue + 1) : (byte)(inputValue % 256);

        return convertedValue;
    }
}
