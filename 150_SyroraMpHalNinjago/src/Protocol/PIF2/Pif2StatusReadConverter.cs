/*
 * Maps between Pif2StatusRead values and the integer codes carried in PIF2 replies and stored as
 * result status codes. Pif2Protocol decodes the masked link-status byte with FromInt and stores
 * errors via ToInt.
 */
namespace Syrora.MpHal.Ninjago.Protocol.PIF2
{
    using System;

    internal static class Pif2StatusReadConverter
    {
        /// <summary>
        /// Unlisted enum values, including ones produced by FromInt's fallback cast, throw
        /// ArgumentOutOfRangeException here.
        /// </summary>
        internal static int ToInt(this Pif2StatusRead statusCode)
        {
            return statusCode switch
            {
                Pif2StatusRead.Ok => 0x00,
                Pif2StatusRead.StickyError => 0x80,
                Pif2StatusRead.CrcErrorHeader => 0x01,
                Pif2StatusRead.CrcErrorPayload => 0x02,
                Pif2StatusRead.ProtocolNotEnabled => 0x03,
                Pif2StatusRead.InvalidHeader => 0x04,
                Pif2StatusRead.RouteError => 0x05,
                Pif2StatusRead.TransferModeVsPayload => 0x06,
                Pif2StatusRead.TransferModeVsAddress => 0x07,
                Pif2StatusRead.TimeoutMcu => 0x08,
                Pif2StatusRead.TimeoutI2C => 0x09,
                Pif2StatusRead.Nack => 0x0A,
                Pif2StatusRead.BufferSize => 0x0B,
                Pif2StatusRead.NoStatus => 0x0C,
                Pif2StatusRead.ResetCmd => 0x0D,
                Pif2StatusRead.UnspecifiedError => 0x14,
                _ => throw new ArgumentOutOfRangeException(nameof(statusCode), statusCode, null),
            };
        }

        /// <summary>
        /// Listed codes map to named members; any other code is cast straight to the enum instead
        /// of being rejected.
        /// </summary>
        internal static Pif2StatusRead FromInt(int statusCode)
        {
            // Example: 0x0A gives Nack, while 0x30 gives an unnamed Pif2StatusRead whose ToInt
            // later throws.
            return statusCode switch
            {
                0x00 => Pif2StatusRead.Ok,
                0x80 => Pif2StatusRead.StickyError,
                0x01 => Pif2StatusRead.CrcErrorHeader,
                0x02 => Pif2StatusRead.CrcErrorPayload,
                0x03 => Pif2StatusRead.ProtocolNotEnabled,
                0x04 => Pif2StatusRead.InvalidHeader,
                0x05 => Pif2StatusRead.RouteError,
                0x06 => Pif2StatusRead.TransferModeVsPayload,
                0x07 => Pif2StatusRead.TransferModeVsAddress,
                0x08 => Pif2StatusRead.TimeoutMcu,
                0x09 => Pif2StatusRead.TimeoutI2C,
                0x0A => Pif2StatusRead.Nack,
                0x0B => Pif2StatusRead.BufferSize,
                0x0C => Pif2StatusRead.NoStatus,
                0x0D => Pif2StatusRead.ResetCmd,
                0x14 => Pif2StatusRead.UnspecifiedError,
                _ => (Pif2StatusRead)statusCode
            };
        }
    }
}
