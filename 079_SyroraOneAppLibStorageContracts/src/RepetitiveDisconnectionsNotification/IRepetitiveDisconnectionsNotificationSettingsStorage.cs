/*
 * Persists settings for the repeated-disconnections notification asynchronously: a frequency
 * chosen from four enum values, and a shown-before flag that this interface can set but not reset.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts.RepetitiveDisconnectionsNotification;

public enum RepetitiveDisconnectionsNotificationFrequency
{
    Activated,
    Reduced,
    Deactivated,
    None
}

public interface IRepetitiveDisconnectionsNotificationSettingsStorage
{
    Task<RepetitiveDisconnectionsNotificationFrequency>
        GetFrequencyOfNotification();

    Task SetFrequencyOfNotification(RepetitiveDisconnectionsNotificationFrequency frequency);

    Task<bool> WasNotificationShownBefore();

    Task SetWasNotificationShownBefore();
}
