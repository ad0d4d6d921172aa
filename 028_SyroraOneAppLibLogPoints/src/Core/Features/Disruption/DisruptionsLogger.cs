using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Disruptions;
using Models = Syrora.OneApp.Lib.LogPoints.Core.Features.Disruption.Models;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Disruption;

/// <summary>
/// Sends a disruption reported by the app (the startup module's disruption tracking) as the disruption event; the
/// contract's values name the event's values one to one.
/// </summary>
internal sealed class DisruptionsLogger : IDisruptionsLogger
{
    private readonly IDataEventAnalytics _godzillaAnalytics;
    private readonly ILogPointsDataEventFactory _logPointsDataEventFactory;

    public DisruptionsLogger(IDataEventAnalytics godzillaAnalytics, ILogPointsDataEventFactory logPointsDataEventFactory)
    {
        _godzillaAnalytics = godzillaAnalytics;
        _logPointsDataEventFactory = logPointsDataEventFactory;
    }

    public void LogDisruption(DisruptionData logData) =>
        _godzillaAnalytics.TrackEvent(_logPointsDataEventFactory.DisruptionEvent(
            Enum.Parse<Models.DisruptionType>(logData.Disruption.ToString()),
            Enum.Parse<Models.DisruptionState>(logData.State.ToString()),
            Enum.Parse<Models.EventTriggeredBy>(logData.TriggeredBy.ToString())));
}
