/*
 * Response group codes. 0x01 and 0x03 are unused, and the error groups split into client and
 * server, each with a context-specific form.
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Response group values.
    /// </summary>
    internal enum ResponseGroup
    {
        Undefined = 0x00,
        Success = 0x02,
        ClientError = 0x04,
        ServerError = 0x05,
        ClientErrorContextSpecific = 0x06,
        ServerErrorContextSpecific = 0x07
    }
}
