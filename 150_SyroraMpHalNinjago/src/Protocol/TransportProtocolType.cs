/*
 * Names of transport protocols as string constants, of which only BLE is treated as wireless.
 */
using System;

namespace Syrora.MpHal.Ninjago.Protocol
{
    internal static class TransportProtocolType
    {
        public const  string BLE = "BLE";
        public const  string PIF = "PIF";
        public const  string PIF2 = "PIF2";
        public const  string IIC = "IIC";
        public const  string SWD = "SWD";

        public static bool IsWireless(string protocol)
        {
            if (string.IsNullOrEmpty(protocol))
            {
                return false;
            }

            // The match ignores case, so "ble" counts; null or empty text has already returned
            // false.
            return protocol.Equals(TransportProtocolType.BLE, StringComparison.OrdinalIgnoreCase);
        }
    }
}
