/*
 * Shows the basic missing-side info message for a selected instrument. It flips the instrument's
 * selected side and shows the message exactly when the base class finds a compatible binaural
 * session with a real detected device selected on that opposite side. Unlike its sibling
 * notifications, it ignores detected instruments and fitting levels.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

[Export(typeof(IOneWindowSimulatedInstrumentNotification))]
public class OneInstrumentMissingNotification :
    OneInstrumentMissingNotificationBase,
    IOneWindowSimulatedInstrumentNotification,
    IOneWindowNotification
{
    public override string Key => "String.ConnectDetect.Message.MissingSide";

    [ImportingConstructor]
    public OneInstrumentMissingNotification(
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
        // NotificationSide throws InvalidOperationException when the instrument has no selected
        // side, instead of returning false.
        var notificationSide = NotificationSide(instrumentData);
        var missingInstrumentSide = notificationSide.Flip();
        
        return IsSelectedCompatibleInstrumentInBinauralSession(missingInstrumentSide, oneWindowSelection, connectionConflicts);
    }
}
