/*
 * Whether a requested system notification is local or a badge.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Notifications.Models;

public enum NotificationKind
{
    Local,
    Badge,
}
