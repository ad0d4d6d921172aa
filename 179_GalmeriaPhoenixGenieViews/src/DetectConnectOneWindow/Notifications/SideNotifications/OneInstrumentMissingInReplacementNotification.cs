/*
 * Decides whether to show the simulated missing-side message for an instrument whose binaural
 * partner is absent. A MissingSecondDevice conflict on either side suppresses it first, and then
 * the base compatibility check must pass. If the expected partner has a smart speaker module, the
 * result depends on the detected speakers and the fitting level. Otherwise it depends on whether
 * the session instrument on this side was detected, matched by serial number.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

[Export(typeof(IOneWindowSimulatedInstrumentNotification))]
public class OneInstrumentMissingInReplacementNotification :
    OneInstrumentMissingNotificationBase,
    IOneWindowSimulatedInstrumentNotification,
    IOneWindowNotification
{
    public override string Key => "String.ConnectDetect.Message.MissingSide.Simulated";

    [ImportingConstructor]
    public OneInstrumentMissingInReplacementNotification(
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<INavigationControl> navigationControl,
        IViewController viewController)
        : base(selectionSupport, navigationControl)
    {
    }

    public override bool ShouldBeDisplayed(
        IInstrumentData instrumentData,
        ReadOnlySideable<IInstrumentData> oneWindowSelection,
        IEnumerable<IInstrumentData> detectedInstruments,
        ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
    {
        bool HasBlockingConnectionConflict()
        {
            // Null conflict arrays count as empty, so a side without conflict data cannot throw
            // here. Both sides are merged because a missing second device on either one blocks the
            // message.
            var conflicts = new List<ConnectConflictType>(connectionConflicts.Left ?? []);
            conflicts.AddRange(connectionConflicts.Right ?? []);

            return HasConnectionConflict(conflicts, ConnectConflictType.MissingSecondDevice);
        }

        var notificationSide = NotificationSide(instrumentData);
        var missingInstrumentSide = notificationSide.Flip();
        var missingInstrument = oneWindowSelection[missingInstrumentSide];

        if (HasBlockingConnectionConflict())
        {
            return false;
        }

        if (!IsSelectedCompatibleInstrumentInBinauralSession(missingInstrumentSide, oneWindowSelection, connectionConflicts))
        {
            return false;
        }

        // Shown only when DoAllMatchingInstrumentsHaveNotWorkingSmartSpeaker is false and the
        // fitting level is unchanged. The receiver-side notification needs the first result to be
        // true, and the fitting-level notification needs the level to be changed.
        if (InstrumentFeatures.HasSmartSpeakerModule(missingInstrument.InstrumentKey))
        {
            return
                !DoAllMatchingInstrumentsHaveNotWorkingSmartSpeaker(
                    notificationSide,
                    detectedInstruments,
                    missingInstrument.SerialNumber) &&
                !HasChangedFittingLevel(missingInstrumentSide, missingInstrument);

        }

        // Checks the notification side, not the missing side. A null session instrument counts as
        // not found, so in that case the message shows.
        return !IsInstrumentFromSelectionFound(notificationSide, detectedInstruments);
    }
}
