/*
 * Raises an error-level message for a selected instrument that has no detect info, when its
 * binaural partner on the flipped side is compatible and has a smart speaker module. It also
 * requires every other detected speaker-equipped instrument to fail on this side, and the fitting
 * level to be unchanged.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

[Export(typeof(IOneWindowSimulatedInstrumentNotification))]
public class ReceiverSideInstrumentIssueNotification :
    OneInstrumentMissingNotificationBase,
    IOneWindowSimulatedInstrumentNotification,
    IOneWindowNotification
{
    [ImportingConstructor]
    public ReceiverSideInstrumentIssueNotification(
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<INavigationControl> navigationControl)
        : base(selectionSupport, navigationControl)
    {
    }

    public override string Key => "String.ConnectDetect.Warning.ReceiverSideInstrumentIssueKey";

    public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Error;

    public override bool ShouldBeDisplayed(
        IInstrumentData instrumentData,
        ReadOnlySideable<IInstrumentData> oneWindowSelection,
        IEnumerable<IInstrumentData> detectedInstruments,
        ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
    {
        var receiverSideInstrument = instrumentData;
        var smartSpeakerSide = NotificationSide(instrumentData);
        var missingInstrumentSide = smartSpeakerSide.Flip();
        var missingInstrument = oneWindowSelection[missingInstrumentSide];

        // Order matters here. The compatibility check fails on a null partner, so the later
        // InstrumentKey and SerialNumber reads are reached only when a partner exists. A changed
        // fitting level leaves the case to the fitting-level warning.
        var shouldBeDisplayed =
            IsSelectedCompatibleInstrumentInBinauralSession(missingInstrumentSide, oneWindowSelection, connectionConflicts) &&
            receiverSideInstrument.DetectInfo is null &&
            InstrumentFeatures.HasSmartSpeakerModule(missingInstrument.InstrumentKey) &&
            DoAllMatchingInstrumentsHaveNotWorkingSmartSpeaker(smartSpeakerSide, detectedInstruments, missingInstrument.SerialNumber) &&
            !HasChangedFittingLevel(missingInstrumentSide, missingInstrument);

        return shouldBeDisplayed;
    }
}
