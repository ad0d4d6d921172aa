/*
 * Builds a BLE device name from a client name and a device suffix that fits in 19 UTF-8 bytes. The
 * client name is shortened before the suffix is. TrimUtf8Message cuts strings only at
 * whole-character boundaries.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

using System;
using System.Text;

internal static class BleNameHelper
{
    public static string CreateNewBleName(string clientName, string bleDeviceSuffix)
    {
        var cleanedClientName = clientName.Replace(":", string.Empty).Replace(";", string.Empty);
        var cleanedClientNameLength = Encoding.UTF8.GetByteCount(cleanedClientName);

        // The client name is kept only when the suffix takes at most 17 bytes, which leaves room
        // for a space and some of the name. Otherwise, or when the cleaned name is empty, the
        // trimmed suffix alone is returned.
        if (Encoding.UTF8.GetByteCount(bleDeviceSuffix) + 2 <= 19 && !string.IsNullOrEmpty(cleanedClientName))
        {
            var combinedMessage = string.IsNullOrEmpty(bleDeviceSuffix)
                                      ? cleanedClientName
                                      : cleanedClientName + ' ' + bleDeviceSuffix;

            if (Encoding.UTF8.GetByteCount(combinedMessage) < 19)
            {
                return combinedMessage;
            }

            // Example: a 16-byte name and suffix "XYZ" give 20 bytes, so mutualLength is 1. The
            // name is cut to 15 bytes and the result has 19 bytes.
            var mutualLength = Encoding.UTF8.GetByteCount(combinedMessage) - 19;
            var trimmedClientName = TrimUtf8Message(cleanedClientName, cleanedClientNameLength - mutualLength).Trim();

            if (string.IsNullOrEmpty(trimmedClientName))
            {
                return bleDeviceSuffix;
            }

            return trimmedClientName + ' ' + bleDeviceSuffix;
        }

        var devicePartLength = Math.Min(19, Encoding.UTF8.GetByteCount(bleDeviceSuffix));
        var trimmedDeviceName = TrimUtf8Message(bleDeviceSuffix, devicePartLength);
        return trimmedDeviceName;
    }

    private static string TrimUtf8Message(string message, int maxMessageLength)
    {
        if (string.IsNullOrEmpty(message) || Encoding.UTF8.GetByteCount(message) <= maxMessageLength)
        {
            return message;
        }

        try
        {
            var encoder = Encoding.UTF8.GetEncoder();
            var data = new byte[maxMessageLength];
            var chars = message.ToCharArray();
            // Encoder.Convert writes only whole characters into the buffer, so a multi-byte
            // sequence is never split and bytesUsed can be less than maxMessageLength.
            encoder.Convert(chars, 0, chars.Length, data, 0, data.Length, false, out _, out var bytesUsed, out _);
            return Encoding.UTF8.GetString(data, 0, bytesUsed);
        }
        catch (ArgumentException)
        {
            return string.Empty;
        }
    }
}
