/*
 * Shows a warning for an instrument whenever IsSmartSpeakerSideDifferentThanPort, inherited from
 * WrongSideNotificationBase, returns true for it. The selection, detected instruments and
 * conflicts are not consulted.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

[Export(typeof(IOneWindowNotification))]
public class WiredPortDifferentThanSmartSpeakerSideNotification : WrongSideNotificationBase
{
    public override string Key => "String.ConnectDetect.SmartSpeakerModule.WiredPortDifferentThanSSMSide";

    public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Warning;

    /// <summary>
    /// The communication devices provider is only passed on to the base class.
    /// </summary>
    [ImportingConstructor]
    public WiredPortDifferentThanSmartSpeakerSideNotification(Lazy<ICommunicationDevicesProvider> communicationDevicesProvider)
        : base(communicationDevicesProvider)
    {
    }

    public override bool ShouldBeDisplayed(IInstrumentData instrumentData,
                                           ReadOnlySideable<IInstrumentData> oneWindowSelection,
                                           IEnumerable<IInstrumentData> detectedInstruments,
                                           ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
    {
        return IsSmartSpeakerSideDifferentThanPort(instrumentData);
    }
}
