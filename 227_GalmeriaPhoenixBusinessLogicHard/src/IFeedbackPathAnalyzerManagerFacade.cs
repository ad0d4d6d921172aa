/*
 * Extends the measurement engine with a per-side background noise query and a feedback risk lookup
 * that returns string-to-string results for the given ports.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

public interface IFeedbackPathAnalyzerManagerFacade : IFeedbackPathAnalyzerMeasurementEngine
{
    double GetBackgroundNoise(MediumConnectionSession mediumSession, StrictSide side);
    Dictionary<string, string> GetFeedbackRiskIndication(string sessionId, params string[] ports);
}
