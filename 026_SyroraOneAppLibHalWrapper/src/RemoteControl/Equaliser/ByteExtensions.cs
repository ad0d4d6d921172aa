/*
 * Reinterprets a signed byte as its unsigned two's-complement value, so -1 becomes 255.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equaliser;

public static class ByteExtensions
{
    public static byte ToByte(this sbyte inputValue)
    {
        var finalByte = inputValue < 0 ? (byte)(256 + inputValue % 256) : (byte)(inputValue % 256);

        return finalByte;
    }
}
