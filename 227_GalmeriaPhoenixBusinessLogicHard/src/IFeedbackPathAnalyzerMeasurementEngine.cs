/*
 * Starts a feedback path measurement for the selected sides over a medium session, reporting
 * through a callbacks object, and stops it by medium session id.
 */
using Syrora.AudiologyService.TransformationEngine;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

public interface IFeedbackPathAnalyzerMeasurementEngine
{
    void StartMeasurement(ExportSideableDeviceDataParameters sideableDeviceData, StrictSide[] sides, MediumConnectionSession mediumSession, IFeedbackPathAnalyzerCallbackFacade callbacks);
    void StopMeasurement(string mediumSessionId);
}
