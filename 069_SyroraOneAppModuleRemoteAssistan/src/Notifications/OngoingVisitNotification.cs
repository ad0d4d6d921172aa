/*
 * Describes the persistent notification for a remote visit. It is flagged as ongoing, uses the
 * icon_mic_on icon and takes its title and subtext from localized strings. It maps the mute and
 * unmute action keys to their localized button texts.
 */
using System.Collections.Generic;
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Notifications;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Notifications;

public class OngoingVisitNotification : Notification<OngoingVisitNotificationModel>
{
    public override string SubText => Strings.RemoteAssistance_VisitNotification_SubText;

    public override string IconName => "icon_mic_on";

    public override bool IsOngoing => true;

    public override string Title => Strings.RemoteAssistance_VisitNotification_ContentTitle;

    /// <summary>
    /// A new dictionary is built on every read.
    /// </summary>
    public override IDictionary<string, string> ActionTexts => new Dictionary<string, string>
    {
        { RemoteVisitNotificationActions.MuteVisitAction, Strings.RemoteAssistance_VisitNotification_Mute },
        { RemoteVisitNotificationActions.UnmuteVisitAction, Strings.RemoteAssistance_VisitNotification_Unmute }
    };
}
