/*
 * Builds an anonymous analytics event for hearing fitness data reported as inaccurate, recording
 * the view and section involved. The constructor passes a fixed event name and the consent
 * definition to the base event, then stores both enums as strings.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingFitness.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;

using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.HearingFitness.Models;

[GodzillaDataDictionary(
    DataSensitivity = Sensitivity.None,
    ValidFrom = "23H2",
    Purpose = "App performance monitoring"
)]
sealed class HearingFitnessInaccurateDataEvent : AnonymousDataEvent
{
    public HearingFitnessInaccurateDataEvent(IAnonymousConsentDefinition consentDefinition, ViewType viewType,
        HFSection hfSection)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.HearingFitnessInaccurateData, consentDefinition)
    {
        // Lowercased, so a member named Week is reported as "week", matching the documented
        // values.
        ViewType = viewType.ToString().ToLower();
        // Unlike ViewType, the enum name keeps its original casing.
        HFSection = hfSection.ToString();
    }
    
    /// <value>{ "day" | "week" | "month" | "year"}</value>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.None,
        ValidFrom = "23H2",
        Comment = "{ \"day\" | \"week\" | \"month\" | \"year\"}"
    )]
    public string ViewType { get; }
    
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.None,
        ValidFrom = "23H2",
        Comment = "{ \"WearingTime\" | \"ConversationActivity\"  }"
    )]
    public string HFSection { get; }
}
