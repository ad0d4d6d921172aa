/*
 * Describes the ongoing-visit notification, offering the one action that flips the wearer's
 * current audio state.
 */
using System;
using System.Collections.Generic;
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Notifications;

public class OngoingVisitNotificationModel : INotificationModel
{
    /// <summary>
    /// Every instance reports this same identifier, so an update replaces the shown notification
    /// and removal finds it.
    /// </summary>
    public static readonly Guid Id = new ("2ad7bf13-cce7-4776-8736-2a80ac70f408");
    
    public OngoingVisitNotificationModel(bool euHasAudio)
    {
        EuHasAudio = euHasAudio;
        // With audio on, the only action is mute; with audio off, it is unmute.
        Actions = euHasAudio ? new[]
        {
            new NotificationAction(RemoteVisitNotificationActions.MuteVisitAction)
        } : new[]
        {
            new NotificationAction(RemoteVisitNotificationActions.UnmuteVisitAction)
        };
    }

    public bool EuHasAudio { get; }
    
    public Guid NotificationId => Id;

    public string LogPointNotificationIdentifier => NotificationLoggingTypes.OngoingRemoteVisit;

    public IEnumerable<NotificationAction> Actions { get; }
}
