/*
 * Action identifiers shared by the ongoing-visit notification and its deep-link handler.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Notifications;

public static class RemoteVisitNotificationActions
{
    public static readonly string MuteVisitAction = "MuteVisitAction";
    public static readonly string UnmuteVisitAction = "UnmuteVisitAction";
}
