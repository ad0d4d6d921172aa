using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

/// <summary>
/// Notification when the selected side does not equal the physical or fitted side
/// but is still possible to change the side by toggling the switch.
/// </summary>
[Export(typeof(IOneWindowNotification))]
public class WrongSideNotification : WrongSideNotificationBase
{
    /// <inheritdoc />
    public override string Key => "String.ConnectDetect.Status.WrongSide";

    /// <inheritdoc />
    public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Warning;

    /// <summary>
    /// Initializes a new instance of the <see cref="WrongSideNotification"/> class
    /// </summary>
    /// <param name="communicationDevicesProvider">The communication devices provider</param>
    [ImportingConstructor]
    public WrongSideNotification(Lazy<ICommunicationDevicesProvider> communicationDevicesProvider)
        : base(communicationDevicesProvider)
    {
    }

    /// <inheritdoc />
    public override bool ShouldBeDisplayed(IInstrumentData instrumentData,
        ReadOnlySideable<IInstrumentData> oneWindowSelection,
        IEnumerable<IInstrumentData> detectedInstruments,
        ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
    {
        // Shown only when the side can still be fixed by toggling and the smart speaker does not
        // pin the instrument to another side. If the speaker contradicts the port or the fitted
        // side, swapping would not help, so this warning stays silent.
        // WrongSideNotResolvableNotification covers the case where swapping is not allowed at all.
        return HasWrongSide(instrumentData) && instrumentData.DetectInfo.CanSwapReceiverSide && !IsSmartSpeakerSideDifferentThanPort(instrumentData) &&
               !IsSmartSpeakerSideDifferentThanFittedSide(instrumentData);
    }
}
