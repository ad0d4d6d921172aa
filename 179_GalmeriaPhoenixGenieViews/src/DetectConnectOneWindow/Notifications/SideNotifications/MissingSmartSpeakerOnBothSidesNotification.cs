using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

/// <summary>
/// Notification when both instruments have a missing smart speaker.
/// </summary>
[Export(typeof(IOneWindowNotification))]
public class MissingSmartSpeakerOnBothSidesNotification : SmartSpeakerOnBothSidesNotificationBase
{
    /// <inheritdoc />
    public override string Key => "String.ConnectDetect.SmartSpeakerModule.MissingStateOnBothSides";

    /// <inheritdoc />
    protected override SmartSpeakerState SmartSpeakerStateState => SmartSpeakerState.Missing;

    /// <summary>
    /// Initializes a new instance of the <see cref="MissingSmartSpeakerOnBothSidesNotification"/> class
    /// </summary>
    /// <param name="selectionSupport">Provides support for instrument selection</param>
    [ImportingConstructor]
    public MissingSmartSpeakerOnBothSidesNotification(Lazy<ISelectionSupport> selectionSupport)
        : base(selectionSupport)
    {
    }
}
