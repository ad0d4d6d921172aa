/*
 * Singleton bridge between the business layer and the feedback path analyzer manager service. It
 * blocks on the service's async queries through .Result. StartMeasurement validates the sides,
 * stores the caller's callback facade, logs pre-measurement data and starts the service with this
 * object as the callback receiver. The service's FeedbackPathMeasured and StatusChanged events are
 * logged and forwarded to the stored facade. Because there is one shared instance, every event
 * goes to the facade given by the latest StartMeasurement.
 */
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService.TransformationEngine;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;
// using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacadeInterface;
// using Galmeria.Phoenix.BusinessLogic.SessionStorageInterface;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

[Export(new[] { typeof(IFeedbackPathAnalyzerManagerFacade) }, IsSingleton = true)]
public class FeedbackPathAnalyzerManagerFacade : IFeedbackPathAnalyzerManagerFacade, IFeedbackPathAnalyzerMeasurementEngine, IFeedbackPathAnalyzerCallbacks, ILoggable
{
	private readonly IFeedbackPathAnalyzerManager feedbackPathAnalyzerManager;

	private readonly IVentCompensationHelper ventCompensationHelper;

	private readonly ITransformationEngine transformationEngine;

	private IFeedbackPathAnalyzerCallbackFacade? blCallbackFacade;

	public ILogging Logging { get; private set; }

	[ImportingConstructor]
	internal FeedbackPathAnalyzerManagerFacade([Instance("ServiceWrapper")] IFeedbackPathAnalyzerManager feedbackPathAnalyzerManager, ITransformationEngine transformationEngine, IVentCompensationHelper ventCompensationHelper, [Instance(IsOptional = true)] ILogging<FeedbackPathAnalyzerManagerFacade>? logging = null)
	{
		Logging = logging;
		this.feedbackPathAnalyzerManager = feedbackPathAnalyzerManager;
		this.transformationEngine = transformationEngine;
		this.ventCompensationHelper = ventCompensationHelper;
	}

	public Dictionary<string, string> GetFeedbackRiskIndication(string sessionId, params string[] ports)
	{
		// .Result blocks the calling thread until the service completes; a faulted task surfaces
		// as an AggregateException.
		return feedbackPathAnalyzerManager.GetFeedbackRiskIndicationAsync(sessionId, ports).Result;
	}

	public double GetBackgroundNoise(MediumConnectionSession mediumSession, StrictSide side)
	{
		// The port comes from the connection state of the requested side in the medium session.
		return feedbackPathAnalyzerManager.GetBackgroundNoiseLevelAsync(mediumSession.MediumConnectionId, mediumSession.ConnectionState.Value(side).CommunicationPort).Result;
	}

	public void StartMeasurement(ExportSideableDeviceDataParameters sideableDeviceData, StrictSide[] sides, MediumConnectionSession mediumSession, IFeedbackPathAnalyzerCallbackFacade callbacks)
	{
		Sideable<Galmeria.Phoenix.HalDataTypes.DeviceData> sideable = transformationEngine.ExportSideableDeviceData(sideableDeviceData);
		// Every requested side is checked before anything changes. If one is missing, the method
		// logs and returns without starting, and the previous callback facade stays in place.
		foreach (StrictSide side in sides)
		{
			if (!sideable.HasSide(side))
			{
				this.Log().Error("Invalid side: {0}", new object[1] { side });
				return;
			}
		}
		blCallbackFacade = callbacks;
		FPALogging.LogSessionData(Logging, sideableDeviceData, sides);
		// Settings are built in the same order as the sides array: index i holds that side's
		// device data and communication port.
		AnalyzerSettings[] analyzerSettings = new AnalyzerSettings[sides.Length];
		for (int i = 0; i < sides.Length; i++)
		{
			StrictSide side = sides[i];
			Galmeria.Phoenix.HalDataTypes.DeviceData deviceData = sideable.Value(side);
			InstrumentConnectionState connectionState = mediumSession.ConnectionState.Value(side);
			analyzerSettings[i] = new AnalyzerSettings
			{
				DeviceData = deviceData,
				Port = connectionState.CommunicationPort
			};
			// The value is null when there is no FeedbackLimit unit or no GainLimitFor0dBLoopgain
			// property. SingleOrDefault throws if either appears more than once.
			PropertyBase? gainLimitProperty = deviceData.ProdRegs.Units?.SingleOrDefault((Galmeria.Phoenix.HalDataTypes.Unit unit) => string.CompareOrdinal(unit.Name, "FeedbackLimit") == 0)?.Properties?.SingleOrDefault((PropertyBase property) => property.Name == "GainLimitFor0dBLoopgain");
			// A property that is not a VectorDoubleProperty is logged with a null value. The FIR
			// coefficient arguments are null because no measurement exists yet.
			FPALogging.LogFeedbackMeasurementResult(Logging, sideableDeviceData.Id, side, "FPALoggingPreMeasurement", (gainLimitProperty as VectorDoubleProperty)?.Value, ventCompensationHelper.GetVentCompensation(deviceData.ProdRegs.Units, "Full"), ventCompensationHelper.GetVentCompensation(deviceData.ProdRegs.Units, "AppliedNonLinear"), ventCompensationHelper.GetVentCompensation(deviceData.ProdRegs.Units, "AppliedLinear"), null, null);
		}
		// The returned task is not awaited, so the method returns as soon as the start is
		// requested. Results come back through this object's callback methods.
		feedbackPathAnalyzerManager.StartAsync(mediumSession.MediumConnectionId, analyzerSettings, this);
	}

	public void StopMeasurement(string mediumSessionId)
	{
		// The stop task is not awaited either.
		feedbackPathAnalyzerManager.StopAsync(mediumSessionId);
	}

	public void FeedbackPathMeasured(string sessionId, string port, MeasurementResult result, int remainingTime)
	{
		string logMessage = System.FormattableString.Invariant($"HAL callback: event->IFeedbackPathAnalyzerCallbacks.{"FeedbackPathMeasured"}, mediumConnectionId->{sessionId}, port->{port}, remainingTime->{remainingTime}");
		this.Log().Info(logMessage);
		// blCallbackFacade is only set by StartMeasurement, so a callback must come after a
		// successful start.
		blCallbackFacade.FeedbackPathMeasured(sessionId, port, result, remainingTime);
	}

	public void StatusChanged(string sessionId, MeasurementStatus status, int remainingTime)
	{
		string logMessage = System.FormattableString.Invariant($"HAL callback: event->IFeedbackPathAnalyzerCallbacks.{"StatusChanged"}, mediumConnectionId->{sessionId}, status->{status}, remainingTime->{remainingTime}");
		this.Log().Info(logMessage);
		blCallbackFacade.StatusChanged(sessionId, status, remainingTime);
	}
}
