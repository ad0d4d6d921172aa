/*
 * Detail codes within the client error response group. The values are sparse; for example, 0x03
 * and 0x05 are named but 0x02 and 0x04 are not.
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Client error group detail values.
    /// </summary>
    internal enum ClientErrorDetail
    {
        Bad = 0x00,
        Unauthorized = 0x01,
        Forbidden = 0x03,
        MethodNotAllowed = 0x05,
        Timeout = 0x08,
        PayloadTooLarge = 0x0D,
        RangeNotSatisfiable = 0x10,
        UnProcessableEntity = 0x16,
        TooManyRequests = 0x1D
    }
}
