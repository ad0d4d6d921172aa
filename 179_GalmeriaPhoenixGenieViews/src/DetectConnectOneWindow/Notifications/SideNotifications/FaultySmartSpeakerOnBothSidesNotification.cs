using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

/// <summary>
/// Notification when both instruments have a faulty smart speaker.
/// </summary>
[Export(typeof(IOneWindowNotification))]
public class FaultySmartSpeakerOnBothSidesNotification : SmartSpeakerOnBothSidesNotificationBase
{
    /// <inheritdoc />
    public override string Key => "String.ConnectDetect.SmartSpeakerModule.FaultyStateOnBothSides";

    /// <inheritdoc />
    protected override SmartSpeakerState SmartSpeakerStateState => SmartSpeakerState.Faulty;

    /// <summary>
    /// Initializes a new instance of the <see cref="FaultySmartSpeakerOnBothSidesNotification"/> class
    /// </summary>
    /// <param name="selectionSupport">Provides support for instrument selection</param>
    [ImportingConstructor]
    public FaultySmartSpeakerOnBothSidesNotification(Lazy<ISelectionSupport> selectionSupport)
        : base(selectionSupport)
    {
    }
}
