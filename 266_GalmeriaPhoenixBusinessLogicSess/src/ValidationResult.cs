namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

/// <summary>
/// No DataContract, so values travel by member name; renaming a member breaks existing clients.
/// </summary>
public enum ValidationResult
{
    /// <summary>
    /// NoErrors is zero, so a default LoadResult reads as NoErrors.
    /// </summary>
    NoErrors,

    // if session data has been validated successfully according to
    // IReadOnlyPhxOfficeSession.Validate(), these error indications are not in use anymore
    // use the last error message passed to the app in this case, as the reason for failure
    UnknownVersion,
    InvalidDataFormat,

    /// <summary>
    /// Means that the application did not load the assembly for the PHX session's development model.
    /// The application appears to be a DataHub or DataImpex application.
    /// </summary>
    UnsupportedDevelopmentModel,
    OK = NoErrors,
    IsValid = NoErrors,
    NoWarnings = NoErrors,
    Success = NoErrors,
    Current = NoErrors,
    RequiresSetting = 4,
    Incompatible = 5,
    NotLoadable = 6,
    Upgraded = 7,
    InvalidReuseDevelopmentModel = 8,
    InvalidAcoustics = 9,
    NoError = NoErrors,
    Valid = NoErrors,
    VersionNotSupported = 10,
    ModelRemoved = 11,
    ValidationFailed = 12,
    Invalid = 13,
    // 174's session load error dialogs, read as 265's FireEventHelper reports a load: validation failed, version not supported, development model instrument
    InvalidSession = ValidationFailed, VersionNotValid = VersionNotSupported, DevelopmentSession = ModelRemoved,
    // 179's client list SessionData: a valid session, and one whose development model blocks loading (243's SelectionDataHandler
    // returns InvalidReuseDevelopmentModel with the conflict text in Info; SessionData shows "cannot be opened" + Info)
    Ok = NoErrors, IncompatibleDevelopmentModel = InvalidReuseDevelopmentModel,
}
