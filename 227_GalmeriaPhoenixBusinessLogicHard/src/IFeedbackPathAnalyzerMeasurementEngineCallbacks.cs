/*
 * Callback that receives the noise level and remaining time of each measurement for a port in a
 * medium session.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

public interface IFeedbackPathAnalyzerMeasurementEngineCallbacks
{
    void MeasurementReceived(string mediumSessionId, string port, FeedbackPathAnalyzer.MeasurementNoiseLevel measurementNoiseLevel, int remainingTime);
}
