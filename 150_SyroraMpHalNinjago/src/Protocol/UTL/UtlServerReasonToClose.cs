namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// Unused by UTL client, therefore there are +128 to the reason to close number because +64 could be used with an +128 instead of converting it.
/// </summary>
internal enum UtlServerReasonToClose
{
    /// <summary>
    /// Error reasons here use 0xE2 and 0xE3 where the client uses 0xC2 and 0xC3, keeping the two
    /// sides' codes distinct.
    /// </summary>
    Normal                       = 0x40,
    /// <summary>
    /// 0xAE lies outside the 0xE0 range used by the other server errors.
    /// </summary>
    AdaptationLayerTimeoutError  = 0xAE,
    CreditError                  = 0xE2,
    SequenceNumberError          = 0xE3,
}
