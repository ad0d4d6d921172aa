/*
 * Whether a disruption came into effect or went away.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Disruptions;

public enum DisruptionState
{
    Appear,
    Disappear,
}
