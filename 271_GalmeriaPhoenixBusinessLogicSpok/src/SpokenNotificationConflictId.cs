namespace Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine;

/// <summary>
///     Sprach-Konflikte - Mögliche Konflikte bei IHC-Notification.
/// </summary>
public enum SpokenNotificationConflictId
{
    /// <summary>
    ///     Kein Konflikt vorhanden.
    /// </summary>
    None = 0,
    /// <summary>
    ///     Ein neues Sprach-Paket ist verfügbar.
    /// </summary>
    NewPackageAvailable = 1,
    /// <summary>
    ///     Abweichenden verwendeten Sprache im DDU zur Konfiguration.
    /// </summary>
    LanguageDiffer = 2,
    /// <summary>
    /// Abweichenden verwendeten Sprecher-Type im DDU zur Konfiguration.
    /// </summary>
    SpeakerTypeDiffer = 3,
    /// <summary>
    ///     Bei der Prüfung des Sprach-Paketes wurde festgestellt, dass dieses korrupt (fehlerhaft) ist.
    /// </summary>
    LanguagePackageCorrupt = 4,
    CorruptLanguage = LanguagePackageCorrupt,
    SpokenNotificationUpdateAvailable = NewPackageAvailable,
    BinauralLanguageMismatch = 5,
    SpokenNotificationMustBeUpdated = 6,
    TooManySpokenNotificationFilesOnDevice = 7,
    UnsupportedSubscriptionAndDevice = 8,
}
