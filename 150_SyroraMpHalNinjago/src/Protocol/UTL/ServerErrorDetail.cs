/*
 * Detail codes within the server error response group. Codes 0x00 to 0x08 are sparse, then 0x09 to
 * 0x10 run without gaps.
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Server error group detail values.
    /// </summary>
    internal enum ServerErrorDetail
    {
        Error = 0x00,
        NotImplemented = 0x01,
        ServiceUnavailable = 0x03,
        VersionNotSupported = 0x05,
        InsufficientStorage = 0x07,
        CloseConnection = 0x08,
        /// <summary>
        /// From 0x09 to 0x0E, each of the message, transport and adaptation layers gets an error
        /// code followed by a timeout code.
        /// </summary>
        MessageLayerError = 0x9,
        MessageLayerTimeoutError = 0xA,
        TransportLayerError = 0xB,
        TransportLayerTimeoutError = 0xC,
        AdaptationLayerError = 0xD,
        AdaptationLayerTimeoutError = 0xE,
        CatchAllClientFault = 0xF,
        CatchAllServerFault = 0x10
    }
}
