namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability.Notifications;

/// <summary>
/// Id of the update-available local notification (shown, removed and matched in its deep link by
/// this id).
/// </summary>
public static class WfuNotificationId
{
    public static readonly Guid WfuUpdateAvailableNotificationId = Guid.Parse("5C0E2A47-91B3-4D6E-8F1A-2B7C9D4E6A13");
}
