using System;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Module.Troubleshooting.Core.IssueTracking.DeadBrother;

/// <summary>
/// The system notification that one hearing aid is in range but not connected (its side names the title).
/// </summary>
public sealed class InRangeButNotConnectedNotificationModel : INotificationModel
{
    public InRangeButNotConnectedNotificationModel(Side side)
    {
        Side = side;
    }

    public Side Side { get; }

    public Guid NotificationId { get; } = Guid.NewGuid();

    public string LogPointNotificationIdentifier => "InRangeButNotConnected";
}
