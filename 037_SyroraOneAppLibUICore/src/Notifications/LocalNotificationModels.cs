/*
 * Notification model contract with an id, a log identifier and actions, which default to an empty
 * immutable array.
 */
using System.Collections.Immutable;

namespace Syrora.OneApp.Lib.UI.Core.Notifications;

public interface INotificationModel
{
    Guid NotificationId { get; }
    string LogPointNotificationIdentifier { get; }

    public IEnumerable<NotificationAction> Actions => ImmutableArray<NotificationAction>.Empty;
}

public sealed record NotificationAction(string ActionId);
