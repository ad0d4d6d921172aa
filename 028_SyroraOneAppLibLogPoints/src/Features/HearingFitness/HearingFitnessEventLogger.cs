/*
 * Each method builds one hearing fitness event from its arguments and the provider's
 * AnonymousDataConsent read at call time, then passes it to TrackEvent. The logger keeps no state
 * between calls.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingFitness;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingFitness.Models;
using Syrora.OneApp.Lib.LogPoints.Core;
using Syrora.OneApp.Lib.LogPoints.Features.HearingFitness.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Features.HearingFitness;

/// <summary>
/// Sends the hearing fitness events (chart view, wear-time goal, counters read from an instrument), each carrying the
/// anonymous-data consent current at call time.
/// </summary>
internal sealed class HearingFitnessEventLogger : IHearingFitnessEventLogger
{
    private readonly IDataEventAnalytics _dataEventAnalytics;
    private readonly IConsentDefinitionProvider _consentProvider;

    public HearingFitnessEventLogger(IDataEventAnalytics dataEventAnalytics, IConsentDefinitionProvider consentProvider)
    {
        _dataEventAnalytics = dataEventAnalytics;
        _consentProvider = consentProvider;
    }

    /// <summary>
    /// The event sends the chart type, view type and trigger source, each as its enum member name.
    /// </summary>
    public void LogViewTypeEvent(ChartType chartType, ViewType viewType, HearingFitnessViewTypeTriggerSource viewTypeTriggerSource) =>
        _dataEventAnalytics.TrackEvent(new HearingFitnessViewTypeEvent(_consentProvider.AnonymousDataConsent, chartType, viewType, viewTypeTriggerSource));

    /// <summary>
    /// The previous and current daily goals are passed together, so one event records both ends of
    /// a goal change.
    /// </summary>
    public void LogWearTimeGoalEvent(UnsignedDouble previousDailyGoal, UnsignedDouble currentDailyGoal) =>
        _dataEventAnalytics.TrackEvent(new HearingFitnessWearTimeGoalEvent(_consentProvider.AnonymousDataConsent, previousDailyGoal, currentDailyGoal));

    /// <summary>
    /// The side is non-nullable here and is converted with MapToGodzilla. Info and counters are
    /// handed over by reference, and the event keeps serviceVersion only in its string form.
    /// </summary>
    public void LogNewCountersRetrieved(IDictionary<string, object> info, Dictionary<string, object>?[] counters, Version serviceVersion, Side side) =>
        _dataEventAnalytics.TrackEvent(new HearingFitnessNewCountersRetrievedEvent(_consentProvider.AnonymousDataConsent, side.MapToGodzilla(), info, counters, serviceVersion));
}
