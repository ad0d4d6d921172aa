/*
 * Flags an error when the two selected instruments cannot be fitted together. If both are present
 * and supported, the selection support decides whether their families share a group. Otherwise the
 * only trigger is two present instruments that disagree on wireless upgrade support.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SidelessNotifications;

[Export(typeof(IOneWindowSidelessNotification))]
public class DifferentFamilyGroupsNotification : OneWindowSidelessNotificationBase
{
    /// <inheritdoc />
    public override string Key => "String.ConnectDetect.Message.DifferentFamilyGroups";

    /// <inheritdoc />
    public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Error;

    [ImportingConstructor]
    public DifferentFamilyGroupsNotification(
        Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
        Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus)
        : base(instrumentSelectionSupport, remoteAssistanceStatus)
    {
    }

    /// <inheritdoc />
    public override bool ShouldBeDisplayed(ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments, ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
    {
        if (!AreBothInstrumentsPresentAndSupported(oneWindowSelection))
        {
            // If either side is absent the helper reports equal and the notification stays hidden;
            // two present instruments with differing SupportsWirelessUpgrade values show it.
            return !IsWirelessUpgradeSupportedEquallyOnBoth(oneWindowSelection);
        }

        // Shown when the selection support places the left and right families in different groups.
        return !InstrumentSelectionSupport.Value.AreInstrumentsInTheSameFamilyGroup(
            oneWindowSelection.Left.Family,
            oneWindowSelection.Right.Family);
    }

    private static bool IsWirelessUpgradeSupportedEquallyOnBoth(ReadOnlySideable<IInstrumentData> selection)
    {
        if (!selection.Left.IsPresent || !selection.Right.IsPresent)
        {
            return true;
        }

        // Only reached with both sides present; the two flags are compared directly.
        return selection.Left.DetectInfo.SupportsWirelessUpgrade == selection.Right.DetectInfo.SupportsWirelessUpgrade;
    }
}
