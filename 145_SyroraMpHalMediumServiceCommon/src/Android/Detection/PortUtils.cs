/*
 * Converts between hex text and numbers for ports: a separated hex string becomes a byte array,
 * and a byte array becomes an unsigned 64-bit value.
 */
using System.Linq;

namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
    public static class PortUtils
    {
        public static byte[] StringToByteArray(string hex)
        {
            try
            {
                // Example: "0A-1B" becomes "0A1B", whose even indices 0 and 2 yield {0x0A, 0x1B};
                // an empty string gives an empty array.
                hex = hex.Replace(":", "").Replace("-", "");
                return Enumerable.Range(0, hex.Length)
                                 .Where(x => x % 2 == 0)
                                 .Select(x => System.Convert.ToByte(hex.Substring(x, 2), 16))
                                 .ToArray();
            }
            catch
            {
                // Any non-hex character, or an odd digit count where the last Substring runs past
                // the end, ends up here as null.
                return null;
            }
        }

        public static ulong ConvertToUInt64(byte[] bytes)
        {
            ulong result = 0;

            for (int i = 0; i < bytes.Length; i++)
            {
                ulong byteValue = bytes[i];

                // Little-endian: bytes[0] is the lowest byte, so {0x01, 0x02} gives 0x0201 (513);
                // an empty array gives 0.
                result |= byteValue <<  i * 8;
            }

            return result;
        }
    }
}
