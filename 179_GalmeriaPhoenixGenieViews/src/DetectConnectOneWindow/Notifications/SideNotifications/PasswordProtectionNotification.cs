/*
 * Shows an info banner for an instrument that both requires a password and is password protected.
 * The selection, detected instruments and conflicts are ignored, and no selected side is required.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

[Export(typeof(IOneWindowNotification))]
public class PasswordProtectionNotification : OneWindowNotificationBase
{
    public override string Key => "String.ConnectDetect.PasswordProtection.Banner";

    public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Info;

    /// <summary>
    /// Takes no dependencies, and the attribute lets the composition container build it.
    /// </summary>
    [ImportingConstructor]
    public PasswordProtectionNotification()
    {
    }

    public override bool ShouldBeDisplayed(
        IInstrumentData instrumentData,
        ReadOnlySideable<IInstrumentData> oneWindowSelection,
        IEnumerable<IInstrumentData> detectedInstruments,
        ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
    {
        return
            instrumentData.RequirePassword &&
            instrumentData.IsPasswordProtected;
    }
}
