using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Module.InAppNotifications.Core.MarketingCommunication;

namespace Syrora.OneApp.Module.InAppNotifications.UI.MarketingCommunication;

/// <summary>
/// Represents a notification to show to the user.
/// </summary>
public class MarketingCommunicationNotification : Notification<MarketingCommunicationNotificationModel>
{
    /// <inheritdoc />
    public override string SubText => Model?.MarketingCommunicationMessage.Subtitle ?? string.Empty;

    /// <inheritdoc />
    public override string Title => Model?.MarketingCommunicationMessage.Title ?? string.Empty;
}
