namespace Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider;

/// <summary>
/// Serialized by member name, so renaming a member changes what is sent over the wire.
/// </summary>
public enum EvtenoStatus
{
    Unknown,
    Disabled,
    InvalidConfiguration,
    InvalidLanguage,
    ServerUnreachable,
    Sent,
    InvalidCertHashInConfiguration,
}
