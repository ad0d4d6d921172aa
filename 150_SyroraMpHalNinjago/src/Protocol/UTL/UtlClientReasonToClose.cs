namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// Unused by UTL server, therefore there are +128 to the reason to close number because +64 could be used with an +128 instead of converting it.
/// </summary>
internal enum UtlClientReasonToClose : int
{
    /// <summary>
    /// Normal is 0x40 while the error reasons set bit 0x80, so 0x40 is the only value here without
    /// it.
    /// </summary>
    Normal                  = 0x40,
    ProtocolError           = 0xC1,
    CreditError             = 0xC2,
    SequenceNumberError     = 0xC3,
    /// <summary>
    /// Values 0xC4 and 0xC5 are skipped; adding reasons must not reuse a code the server side
    /// expects differently.
    /// </summary>
    AdaptationLayerTimeout  = 0xC6,
}
