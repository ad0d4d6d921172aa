using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.RepetitiveDisconnections;

/// <summary>
/// The local notification shown when streaming to the hearing aids keeps disconnecting.
/// </summary>
public sealed record RepetitiveDisconnectionsNotificationModel : INotificationModel
{
    public static readonly Guid RepetitiveDisconnectionsNotificationId = Guid.Parse("6B0E4E0C-6C55-4C1B-9E63-0D5A3F1E2C71");

    public Guid NotificationId => RepetitiveDisconnectionsNotificationId;

    public string LogPointNotificationIdentifier => NotificationLoggingTypes.RepetitiveDisconnection;
}
