/*
 * Read-only boolean feature switches; each getter turns one feature or behaviour on or off, and
 * implementations decide where the values come from.
 */
namespace Syrora.OneApp.Lib.Configuration.Contracts;

public interface ILocalFeatureToggles
{
    bool IsFmhaFeatureEnabled { get; }
    bool IsPairNewHearingAidsEnabled { get; }
    bool IsConsumerHappinessFallbackEnabled { get; }
    bool IsSoundBoosterEnabled { get; }
    bool IsMultipleTvaEnabled { get; }
    bool IsNotificationsEnabled { get; }
    bool IsConsumerSupportEnabled { get; }
    bool IsClearBluetoothCacheAndroid13Enabled { get; }
    /// <summary>
    /// Not every toggle starts with Is; several, like this one, use an Enabled suffix or a verb
    /// instead.
    /// </summary>
    bool BatteryTimeCalculationEnabled { get; }
    bool IsTextBatteryNotificationEnabled { get; }
    bool IsWfuEnabled { get; }
    bool IsRemoteAssistanceEnabled { get; }
    bool IsMarketingConsentEnabled { get; }
    bool IsAccountCreationEnabled { get; }
    bool IsMicEqualiserEnabled { get; }
    bool AreLogsAttachedToCustomerSupportEmail { get; }
    bool HfNotificationsEnabled { get; }
    bool DoubleTapControlEnabled { get; }
    bool IsWfuBetaWarningAvailable { get; }
    bool IsDrunkBrotherEnabled { get; }
    bool IsKeepAliveEnabled { get; }
    bool IsRedirectionToTroubleshootingEnabled { get; }
    bool IsSoundSourceDisplayEnabled { get; }
    /// <summary>
    /// Two separate flags: one shows the additional-credentials notice, the other reports whether
    /// more credential sources exist.
    /// </summary>
    bool AdditionalCredentialsNoticeEnabled { get; }
    bool HasMoreAdditionalCredentialSource { get; }
    bool IsAuracastEnabled { get; }
    bool CreatePersistentMachineId { get; }
    /// <summary>
    /// When true, data logging is forced to the anonymous form.
    /// </summary>
    bool EnforceAnonymousDataLogging { get; }
    bool UseBetaSupportEmailTemplate { get; }
}
