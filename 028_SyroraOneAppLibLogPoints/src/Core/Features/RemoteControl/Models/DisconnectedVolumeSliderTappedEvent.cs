/*
 * Turns two per-side disconnection flags into one label, Left, Right or Both, and stores it in
 * DisconnectedSide when the event is created. The event name and consent definition go to the
 * AnonymousDataEvent base.
 */
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteControl.Models;

/// <summary>
/// Event sent when disconnected VolumeSlider is tapped.
/// </summary>
[GodzillaDataDictionary(DataSensitivity = Sensitivity.None, ValidFrom = "25H1", Purpose = "App performance monitoring")]
internal sealed class DisconnectedVolumeSliderTappedEvent : AnonymousDataEvent
{
    /// <summary>
    /// The label is computed once here. For example, left true and right false stores Left.
    /// </summary>
    public DisconnectedVolumeSliderTappedEvent(
        bool leftDisconnected,
        bool rightDisconnected,
        IAnonymousConsentDefinition consentDefinition)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.DisconnectedVolumeSliderTapped, consentDefinition) => DisconnectedSide = GetDisconnectedSide(leftDisconnected, rightDisconnected);

    /// <summary>
    ///  Gets which volume slider is tapped.
    /// </summary>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.None,
        ValidFrom = "25H1",
        Comment = "Left | Right | Both",
        Purpose = "Measure percentage of users that tap disconnected VolumeSlider to enter troubleshooting.")]
    public string DisconnectedSide { get; set; }

    private static string GetDisconnectedSide(bool leftDisconnected, bool rightDisconnected)
    {
        // This check comes first because the ternary below would report Left when both sides are
        // disconnected.
        if (leftDisconnected && rightDisconnected)
        {
            return "Both";
        }
        else
        {
            // With just the left flag set this returns Left, and with just the right flag set it
            // returns Right.
            return leftDisconnected ? "Left" : "Right";
        }
    }
}
