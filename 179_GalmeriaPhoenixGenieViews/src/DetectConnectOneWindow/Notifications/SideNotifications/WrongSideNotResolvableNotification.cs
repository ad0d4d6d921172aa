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
/// and it is not possible to change the side by toggling the switch.
/// </summary>
[Export(typeof(IOneWindowNotification))]
public class WrongSideNotResolvableNotification : WrongSideNotificationBase
{
    /// <inheritdoc />
    public override string Key => "String.ConnectDetect.Status.WrongSide.NotResolvable";

    /// <inheritdoc />
    public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Error;

    /// <summary>
    /// Initializes a new instance of the <see cref="WrongSideNotResolvableNotification"/> class
    /// </summary>
    /// <param name="communicationDevicesProvider">The communication devices provider</param>
    [ImportingConstructor]
    public WrongSideNotResolvableNotification(Lazy<ICommunicationDevicesProvider> communicationDevicesProvider)
        : base(communicationDevicesProvider)
    {
    }

    /// <inheritdoc />
    public override bool ShouldBeDisplayed(IInstrumentData instrumentData,
        ReadOnlySideable<IInstrumentData> oneWindowSelection,
        IEnumerable<IInstrumentData> detectedInstruments,
        ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
    {
        // This is the Error counterpart of WrongSideNotification. It fires on any side mismatch
        // once swapping is not allowed, and it does not look at the smart speaker.
        return HasWrongSide(instrumentData) && !instrumentData.DetectInfo.CanSwapReceiverSide;
    }
}
