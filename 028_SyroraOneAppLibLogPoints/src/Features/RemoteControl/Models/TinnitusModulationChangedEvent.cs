/*
 * Defines an anonymous analytics event carrying the modulation type passed in, with
 * data-dictionary attributes describing sensitivity, purpose and valid-from for the event and its
 * property.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;

using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Features.RemoteControl.Models;

[GodzillaDataDictionary(
    ValidFrom = "25H1",
    DataSensitivity = Sensitivity.ContainsNoPersonalData,
    Purpose = "Used to know how many users changed modulation type.")]
internal sealed class TinnitusModulationChangedEvent :
    AnonymousDataEvent
{
    /// <summary>
    /// The event name is fixed to TinnitusModulationChanged; consent is handed to the base event.
    /// </summary>
    public TinnitusModulationChangedEvent(IAnonymousConsentDefinition consentDefinition,
        TinnitusModulationType modulationType) : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.TinnitusModulationChanged, consentDefinition)
    {
        CurrentModulation = modulationType;
    }

    /// <summary>
    /// Holds the constructor's modulation type unchanged and read-only.
    /// </summary>
    [GodzillaDataDictionary(
        ValidFrom = "25H1",
        DataSensitivity = Sensitivity.ContainsNoPersonalData,
        Purpose = "Information about previous modulation")]
    public TinnitusModulationType CurrentModulation { get; }
}
