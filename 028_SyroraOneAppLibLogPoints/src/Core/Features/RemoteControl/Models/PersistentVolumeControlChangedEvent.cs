using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteControl.Models;

/// <summary>
/// Event sent on Persistent Volume Control toggle changed state.
/// </summary>
[GodzillaDataDictionary(DataSensitivity = Sensitivity.None, ValidFrom = "23H1", Purpose = "App performance monitoring")]
internal sealed class PersistentVolumeControlChangedEvent : AnonymousDataEvent
{
    /// <summary>
    /// The consent definition goes to the base event, so the event is sent only with anonymous-data
    /// consent.
    /// </summary>
    public PersistentVolumeControlChangedEvent(
        IAnonymousConsentDefinition consentDefinition,
        bool isEnabled,
        PersistentVolumeControlChangedTriggeredBy triggerSource)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.PersistentVolumeControlChanged, consentDefinition)
    {
        // This records the toggle's new state after the change, not the state it had before.
        IsEnabled = isEnabled;
        // This sends the enum member name. The documented values are "HIConnectToApp" and "App",
        // so renaming a PersistentVolumeControlChangedTriggeredBy member changes the reported
        // value.
        EventTriggeredBy = triggerSource.ToString();
    }

    /// <inheritdoc />
    public override Version EventVersion => new(2, 0, 0, 0);

    /// <summary>
    /// Gets a value indicating whether the toggle is enabled or not.
    /// </summary>
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.None, ValidFrom = "23H2", Purpose = "Assess whether the toggle is enabled or not")]
    public bool IsEnabled { get; }

    /// <summary>
    /// Gets the source of Persistent volume control change.
    /// </summary>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.None,
        ValidFrom = "23H2",
        Comment = "{ \"HIConnectToApp\" | \"App\" }",
        Purpose = "Described what triggered the event")]
    public string EventTriggeredBy { get; }
}
