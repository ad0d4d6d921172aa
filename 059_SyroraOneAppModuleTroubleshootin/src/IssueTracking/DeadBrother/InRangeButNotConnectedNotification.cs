/*
 * System notification for a hearing aid that is in range but not connected, whose title depends on
 * the side reported in the model.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Module.Troubleshooting.Core.IssueTracking.DeadBrother;

namespace Syrora.OneApp.Module.Troubleshooting.UI.IssueTracking.DeadBrother;

public class InRangeButNotConnectedNotification : Notification<InRangeButNotConnectedNotificationModel>
{
    public override string SubText => Strings.Troubleshooting_Common_ShowSolutions;
    public override bool IsDefaultSoundEnabled => true;

    /// <summary>
    /// The left title appears only when Model exists with Side.Left; a null Model or any other side
    /// gives the right-side title.
    /// </summary>
    public override string Title => Model?.Side == Side.Left
        ? Strings.Troubleshooting_OneHearingAidDisconnected_TitleLeftHi_SystemNotification
        : Strings.Troubleshooting_OneHearingAidDisconnected_TitleRightHi_SystemNotification;
}
