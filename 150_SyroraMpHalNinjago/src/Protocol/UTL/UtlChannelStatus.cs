/*
 * Channel states zero to three; None, being zero, is the enum's default value.
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL;

public enum UtlChannelStatus
{
    None   = 0,
    Open   = 1,
    Closed = 2,
    Rfu    = 3,
}
