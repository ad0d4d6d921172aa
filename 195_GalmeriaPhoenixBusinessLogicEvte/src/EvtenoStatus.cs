/*
 * Lists delivery outcomes: the first seven members take 0 to 6 in order, the names after the
 * comment reuse those numbers, and two outcomes add 20 and 21.
 */
namespace Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider;

public enum EvtenoStatus
{
    Unknown,
    Disabled,
    InvalidConfiguration,
    InvalidLanguage,
    ServerUnreachable,
    Sent,
    InvalidCertHashInConfiguration,
    // Names callers use
    DataSentToEvtenoServer = Sent,
    DataNotSentNoahLanguageNotSupported = InvalidLanguage,
    DataNotSentCommunicationError = ServerUnreachable,
    DataNotSentCertificateError = InvalidCertHashInConfiguration,
    DataNotSentNoahDidNotLoadEvtenoConfiguration = InvalidConfiguration,
    /// <summary>
    /// This is not an alias: 20 differs from DataSentToEvtenoServer, which equals Sent (5).
    /// </summary>
    DataHasBeenSent = 20,
    DataNotSentHearingDeviceNotSupported = 21,
}
