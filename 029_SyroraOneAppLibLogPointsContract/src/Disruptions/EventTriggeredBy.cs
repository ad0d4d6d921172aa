/*
 * Whether a disruption event came from app start or a later state change.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Disruptions;

public enum EventTriggeredBy
{
    AppStart,
    StateChanged,
}
