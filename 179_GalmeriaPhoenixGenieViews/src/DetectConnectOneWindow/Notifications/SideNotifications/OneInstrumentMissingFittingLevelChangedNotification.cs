/*
 * Raises a warning beside a selected instrument when its binaural partner on the opposite side
 * passes the base compatibility check but the partner's smart speaker module fitting level no
 * longer matches the session's. It flips the notification side to find the partner side, then
 * combines two base class checks.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

[Export(typeof(IOneWindowSimulatedInstrumentNotification))]
public class OneInstrumentMissingFittingLevelChangedNotification : OneInstrumentMissingNotificationBase, IOneWindowSimulatedInstrumentNotification, IOneWindowNotification
{
    public override string Key => "String.ConnectDetect.Message.MissingSideWithOtherHavingDifferentFittingLevel";

    /// <summary>
    /// Overrides the base class Info level, so this case ranks as a warning.
    /// </summary>
    public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Warning;


    [ImportingConstructor]
    public OneInstrumentMissingFittingLevelChangedNotification(
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<INavigationControl> navigationControl)
        : base(selectionSupport, navigationControl)
    {
    }

    public override bool ShouldBeDisplayed(
        IInstrumentData instrumentData,
        ReadOnlySideable<IInstrumentData> oneWindowSelection,
        IEnumerable<IInstrumentData> detectedInstruments,
        ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
    {
        var notificationSide = NotificationSide(instrumentData);
        var missingInstrumentSide = notificationSide.Flip();

        var missingInstrument = oneWindowSelection[missingInstrumentSide];

        // The && order matters: the compatibility check returns false when the opposite selection
        // is null, so HasChangedFittingLevel never receives a null instrument.
        var shouldBeDisplayed = IsSelectedCompatibleInstrumentInBinauralSession(missingInstrumentSide, oneWindowSelection, connectionConflicts) &&
            HasChangedFittingLevel(missingInstrumentSide, missingInstrument);

        return shouldBeDisplayed;
    }
}
