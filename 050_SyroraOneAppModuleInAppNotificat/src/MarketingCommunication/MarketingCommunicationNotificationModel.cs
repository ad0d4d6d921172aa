using System;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Module.InAppNotifications.Core.MarketingCommunication;

/// <summary>
/// The notification of one marketing message; its id is the message's id (the notification's deep link carries it).
/// </summary>
public class MarketingCommunicationNotificationModel(MarketingCommunicationMessage marketingCommunicationMessage) : INotificationModel
{
    public MarketingCommunicationMessage MarketingCommunicationMessage { get; } = marketingCommunicationMessage;

    public Guid NotificationId => MarketingCommunicationMessage.Id;

    public string LogPointNotificationIdentifier => nameof(MarketingCommunication);
}
