using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingFitness.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Features.HearingFitness.Models;

/// <summary>
/// Event sent when the user switched the hearing fitness chart's view (day/week/month) or the view was set for them.
/// </summary>
internal sealed class HearingFitnessViewTypeEvent : AnonymousDataEvent
{
    public HearingFitnessViewTypeEvent(IAnonymousConsentDefinition consentDefinition, ChartType chartType, ViewType viewType,
        HearingFitnessViewTypeTriggerSource triggerSource) :
        base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.HearingFitnessViewType, consentDefinition)
    {
        ChartType = chartType.ToString();
        ViewType = viewType.ToString();
        TriggerSource = triggerSource.ToString();
    }

    public string ChartType { get; }

    public string ViewType { get; }

    public string TriggerSource { get; }
}

/// <summary>
/// Event sent with the usage counters read from one hearing instrument, with the counter service's version.
/// </summary>
internal sealed class HearingFitnessNewCountersRetrievedEvent : AnonymousHiEvent
{
    public HearingFitnessNewCountersRetrievedEvent(IAnonymousConsentDefinition consentDefinition, Side? side, IDictionary<string, object> info,
        Dictionary<string, object>?[] counters, Version serviceVersion) :
        base(side, global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.HearingFitnessNewCountersRetrieved, consentDefinition)
    {
        Info = info;
        Counters = counters;
        ServiceVersion = serviceVersion?.ToString();
    }

    public IDictionary<string, object> Info { get; }

    public Dictionary<string, object>?[] Counters { get; }

    public string ServiceVersion { get; }
}
