/*
 * Immutable record combining the disruption kind, its appear or disappear state, and what
 * triggered the event.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Disruptions;

public sealed record DisruptionData(
    DisruptionType Disruption,
    DisruptionState State,
    EventTriggeredBy TriggeredBy
);
