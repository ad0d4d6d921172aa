/*
 * Builds disruption analytics events; DisruptionEventLogger passes each result straight to its
 * analytics TrackEvent call.
 */
using Syrora.OneApp.Lib.LogPoints.Core.Features.Disruption.Models;

namespace Syrora.OneApp.Lib.LogPoints.Core;

internal interface ILogPointsDataEventFactory
{
    DisruptionEvent DisruptionEvent(
        DisruptionType disruptionType,
        DisruptionState disruptionState,
        EventTriggeredBy eventTriggeredBy);
}
