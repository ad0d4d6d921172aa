using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteControl.Models;

/// <summary>
/// Event sent when multiple TVAs or EduMics paired list is displayed.
/// </summary>
[GodzillaDataDictionary(
    DataSensitivity = Sensitivity.None,
    ValidFrom = "25H1",
    Purpose = "Used to know how many streaming devices user has connected.")]
internal sealed class MultipleTvaOrEduMicListEvent : AnonymousDataEvent
{
    /// <summary>
    /// The consent definition goes to the base event, so the event is sent only with anonymous-data
    /// consent.
    /// </summary>
    public MultipleTvaOrEduMicListEvent(IAnonymousConsentDefinition consentDefinition, int numberOfDevicesPaired)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.MultipleTVAOrEduMicList, consentDefinition)
    {
        // The count is stored exactly as given. Zero or any other value is reported without a
        // range check.
        NumberOfDevicesPaired = numberOfDevicesPaired;
    }

    /// <inheritdoc />
    public override Version EventVersion => new Version(2, 0, 0, 0);

    /// <summary>
    /// Gets Number of total paired TVAs and EDUmics.
    /// </summary>
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.None, ValidFrom = "23H1", Purpose = "Total number of paired TVAs and EduMics")]
    public int NumberOfDevicesPaired { get; }
}
