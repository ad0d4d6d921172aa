/*
 * Lists the status codes read back from PIF2, including an alias for success and one high-bit
 * value.
 */
namespace Syrora.MpHal.Ninjago.Protocol.PIF2
{
    public enum Pif2StatusRead
    {
        Ok                              = 0x00,
        /// <summary>
        /// NoError is an alias of Ok, so both names mean 0x00.
        /// </summary>
        NoError                         = Ok,
        /// <summary>
        /// 0x80 is the only value here with the top bit set. Every other value lies between 0x00
        /// and 0x14.
        /// </summary>
        StickyError                     = 0x80,
        CrcErrorHeader                  = 0x01,
        CrcErrorPayload                 = 0x02,
        ProtocolNotEnabled              = 0x03,
        InvalidHeader                   = 0x04,
        RouteError                      = 0x05,
        TransferModeVsPayload           = 0x06,
        TransferModeVsAddress           = 0x07,
        TimeoutMcu                      = 0x08,
        TimeoutI2C                      = 0x09,
        Nack                            = 0x0A,
        BufferSize                      = 0x0B,
        NoStatus                        = 0x0C,
        ResetCmd                        = 0x0D,
        /// <summary>
        /// This jumps from 0x0D to 0x14, leaving 0x0E through 0x13 unnamed.
        /// </summary>
        UnspecifiedError                = 0x14,
    }
}
