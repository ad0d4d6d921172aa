/*
 * Runs feedback path measurements and turns their raw results into per-side critical gain limit
 * shapers. StartMeasurement picks one of two engines from the instruments' generation and
 * remembers it, so StopMeasurement can reach the same engine later. ConvertMeasurementResult
 * builds the shaper from several inputs: the exported device data, the measured front and rear
 * feedback path estimates, a simulated soft gain and configured frequency constants. Noise and
 * risk queries pass straight through to the manager facade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService.TransformationEngine;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;
// using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacadeInterface;
// using Galmeria.Phoenix.BusinessLogic.SessionStorageInterface;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
// using Galmeria.Phoenix.FeatureFlags;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Exported as non-singleton, so each consumer gets its own instance and its own remembered active
/// engine.
/// </summary>
[Export(new[] { typeof(IFeedbackPathAnalyzerEngine) }, IsSingleton = false)]
public sealed class FeedbackPathAnalyzerEngine : IFeedbackPathAnalyzerEngine, ILoggable
{
	private readonly Lazy<IHardwareAbstractionFacadeConfiguration> configuration;

	private readonly Lazy<IDeviceSimulationManager> deviceSimulationManager;

	private readonly Lazy<ITransformationEngine> transformationEngine;

	private readonly Lazy<IQueryConstantsModel> queryConstantsModel;

	private readonly Lazy<IFeedbackPathAnalyzerMeasurementEngine> feedbackPathAnalyzerMeasurementEngine;

	private readonly Lazy<IFeedbackPathAnalyzerManagerFacade> feedbackPathAnalyzerManagerFacade;

	private readonly Lazy<IVentCompensationHelper> feedbackPathAnalyzerLoggingHelper;

	// Set by StartMeasurement and read by StopMeasurement; it stays null until the first start.
	private IFeedbackPathAnalyzerMeasurementEngine? activeMeasurementEngine;

	public ILogging Logging { get; }

	[ImportingConstructor]
	public FeedbackPathAnalyzerEngine(Lazy<IHardwareAbstractionFacadeConfiguration> configuration, [Instance("HalAccessFacade")] Lazy<IDeviceSimulationManager> deviceSimulationManager, Lazy<ITransformationEngine> transformationEngine, Lazy<IQueryConstantsModel> queryConstantsModel, Lazy<IFeedbackPathAnalyzerMeasurementEngine> feedbackPathAnalyzerMeasurementEngine, Lazy<IFeedbackPathAnalyzerManagerFacade> feedbackPathAnalyzerManagerFacade, Lazy<IVentCompensationHelper> feedbackPathAnalyzerLoggingHelper, [Instance(IsOptional = true)] ILogging<FeedbackPathAnalyzerEngine>? logging = null)
	{
		this.configuration = configuration;
		this.deviceSimulationManager = deviceSimulationManager;
		this.transformationEngine = transformationEngine;
		this.queryConstantsModel = queryConstantsModel;
		this.feedbackPathAnalyzerMeasurementEngine = feedbackPathAnalyzerMeasurementEngine;
		this.feedbackPathAnalyzerManagerFacade = feedbackPathAnalyzerManagerFacade;
		this.feedbackPathAnalyzerLoggingHelper = feedbackPathAnalyzerLoggingHelper;
		Logging = logging;
	}

	public void StartMeasurement(ExportSideableDeviceDataParameters sideableDeviceData, StrictSide[] sides, MediumConnectionSession mediumSession, IFeedbackPathAnalyzerCallbackFacade callbacks)
	{
		activeMeasurementEngine = GetMeasurementEngine(sideableDeviceData);
		activeMeasurementEngine.StartMeasurement(sideableDeviceData, sides, mediumSession, callbacks);
	}

	// StartMeasurement must run first on this instance; otherwise this throws
	// InvalidOperationException.
	public void StopMeasurement(string mediumSessionId)
	{
		if (activeMeasurementEngine == null)
		{
			this.Log().Error("StopMeasurement: No active measurement engine found.");
			throw new InvalidOperationException("No active measurement engine found");
		}
		activeMeasurementEngine.StopMeasurement(mediumSessionId);
	}

	// Bad quality returns early with a null shaper. When the device data export returns null, the
	// method logs an error and returns null instead of a measurement.
	public FeedbackMeasurement? ConvertMeasurementResult(ExportDeviceDataParameters parameters, StrictSide side, MeasurementResult result)
	{
		MeasurementQuality measurementQuality = result.MeasurementQuality;
		FeedbackMeasurement feedbackMeasurement = new FeedbackMeasurement
		{
			Side = side,
			Quality = measurementQuality,
			CriticalGainLimitShaper = null
		};
		if (measurementQuality == MeasurementQuality.Bad)
		{
			return feedbackMeasurement;
		}
		Galmeria.Phoenix.HalDataTypes.DeviceData? deviceData = transformationEngine.Value.ExportDeviceData(parameters);
		if (deviceData == null)
		{
			this.Log().Error("Invalid side: {0}", new object[1] { side });
			return null;
		}
		// Linear gain is the first row of program P1's Gain Map, taken at the configured gain/MPO
		// center frequencies; that call also changes deviceData.
		Spectrum linearGain = SetLinearGainBasedOnSoftGain(ref deviceData);
		double[]? frontFrequencies;
		// An estimate that is null, or whose converted spectrum has null frequencies, counts as
		// empty (zero frequencies) in the choice below.
		if (result.FeedbackPathEstimateFront == null)
		{
			frontFrequencies = null;
		}
		else
		{
			frontFrequencies = SpectrumConverter.ToSpectrum(result.FeedbackPathEstimateFront)!.Frequencies;
		}
		if (frontFrequencies == null)
		{
			frontFrequencies = Array.Empty<double>();
		}
		double[]? rearFrequencies;
		if (result.FeedbackPathEstimateRear == null)
		{
			rearFrequencies = null;
		}
		else
		{
			rearFrequencies = SpectrumConverter.ToSpectrum(result.FeedbackPathEstimateRear)!.Frequencies;
		}
		if (rearFrequencies == null)
		{
			rearFrequencies = Array.Empty<double>();
		}
		// The feedback path comes from rear alone if front is empty, from front alone if rear is
		// empty, and from the front.Maximum(rear) combination if both have data.
		Spectrum feedbackPath;
		if (frontFrequencies.Length == 0)
		{
			feedbackPath = SpectrumConverter.ToSpectrum(result.FeedbackPathEstimateRear);
		}
		else if (rearFrequencies.Length == 0)
		{
			feedbackPath = SpectrumConverter.ToSpectrum(result.FeedbackPathEstimateFront);
		}
		else
		{
			Spectrum front = SpectrumConverter.ToSpectrum(result.FeedbackPathEstimateFront);
			Spectrum other = SpectrumConverter.ToSpectrum(result.FeedbackPathEstimateRear);
			feedbackPath = front.Maximum(other);
		}
		// Soft gain is simulated at the feedback path's own frequencies for the configured P1
		// program string, so it can be added point by point to form the loop gain.
		Spectrum softGain = SpectrumConverter.ToSpectrum(deviceSimulationManager.Value.SimulateSoftGain(feedbackPath.Frequencies, configuration.Value.ProgramStringP1, deviceData));
		Spectrum loopGain = softGain.Add(feedbackPath);
		// Gain logging runs only for final results.
		if (result.IsFinalResult)
		{
			FPALogging.LogGain(Logging, parameters.Id, side, softGain, loopGain);
		}
		HearingDeviceConfiguration hearingDeviceConfiguration = deviceData.HipcConfiguration.ToHearingDeviceConfiguration();
		double[] centerFrequencies = queryConstantsModel.Value.GetConstant<double[]>(configuration.Value.ASTHIIGMaxCenterFrequenciesKey, hearingDeviceConfiguration);
		// The value 80.0 is put before the configured crossover frequencies, so the list holds one
		// more value than the configured constant.
		IEnumerable<double> crossoverFrequencies = new double[1] { 80.0 }.Concat(queryConstantsModel.Value.GetConstant<double[]>(configuration.Value.ASTHIIGMaxCrossoverFrequenciesKey, hearingDeviceConfiguration));
		double[] interpolationConstants = queryConstantsModel.Value.GetConstant<double[]>("ASTHI.InterpolationConstants16vs24Bands", hearingDeviceConfiguration);
		// A 16-point linear gain is interpolated to 24 bands with the center frequencies and the
		// 16-versus-24 interpolation constants; any other length is used as it is.
		Spectrum bandGain = ((linearGain.Frequencies.Length == 16) ? linearGain.Interpolate16To24(centerFrequencies, interpolationConstants) : linearGain);
		// Shaper = band gain minus the loop gain's peak in each band, plus the applied vent
		// compensation for 24 bands.
		Spectrum criticalGainLimitShaper = bandGain.Subtract(loopGain.GetPeakInBands(centerFrequencies, crossoverFrequencies));
		Spectrum ventCompensationApplied = feedbackPathAnalyzerLoggingHelper.Value.GetVentCompensationApplied24(deviceData, centerFrequencies, interpolationConstants);
		criticalGainLimitShaper = criticalGainLimitShaper.Add(ventCompensationApplied);
		feedbackMeasurement.CriticalGainLimitShaper = criticalGainLimitShaper;
		if (result.IsFinalResult)
		{
			FPALogging.LogFeedbackMeasurementResult(Logging, parameters.Id, side, "FPALoggingPostMeasurement", criticalGainLimitShaper?.Values, feedbackPathAnalyzerLoggingHelper.Value.GetVentCompensation(deviceData.ProdRegs.Units, "Full"), feedbackPathAnalyzerLoggingHelper.Value.GetVentCompensation(deviceData.ProdRegs.Units, "AppliedNonLinear"), feedbackPathAnalyzerLoggingHelper.Value.GetVentCompensation(deviceData.ProdRegs.Units, "AppliedLinear"), result.FirCoefficientsFront, result.FirCoefficientsRear);
		}
		return feedbackMeasurement;
	}

	public double GetBackgroundNoise(MediumConnectionSession mediumSession, StrictSide side)
	{
		return feedbackPathAnalyzerManagerFacade.Value.GetBackgroundNoise(mediumSession, side);
	}

	public Dictionary<string, string>? GetFeedbackRiskIndication(string sessionId, params string[] ports)
	{
		return feedbackPathAnalyzerManagerFacade.Value.GetFeedbackRiskIndication(sessionId, ports);
	}

	// Finds the Map property of the Gain unit in slot P1. Single throws if that program, unit or
	// property is missing or appears more than once, and the cast throws if the property is not a
	// MatrixDoubleProperty.
	private Spectrum SetLinearGainBasedOnSoftGain(ref Galmeria.Phoenix.HalDataTypes.DeviceData deviceData)
	{
		Spectrum result = new Spectrum();
		MatrixDoubleProperty matrixDoubleProperty = (MatrixDoubleProperty)deviceData.ProdRegs.Programs.Single((Galmeria.Phoenix.HalDataTypes.Program program) => program.ProgramSlot == "P1").Units.Single((Galmeria.Phoenix.HalDataTypes.Unit unit) => unit.Name == "Gain").Properties.Single((PropertyBase prop) => prop.Name == "Map");
		// values refers to row 0 itself, not a copy.
		double[] values = matrixDoubleProperty.Value[0];
		// Array.Copy writes row 0 over each later row, so after the loop every row of the map
		// holds row 0's values. Each later row must be at least as long as row 0.
		for (int i = 1; i < matrixDoubleProperty.Value.Length; i++)
		{
			Array.Copy(matrixDoubleProperty.Value[0], matrixDoubleProperty.Value[i], matrixDoubleProperty.Value[0].Length);
		}
		double[] frequencies = queryConstantsModel.Value.GetConstant<double[]>(configuration.Value.ASTHIGainMPOCenterFrequenciesKey, deviceData.HipcConfiguration.ToHearingDeviceConfiguration());
		result.Frequencies = frequencies;
		result.Values = values;
		return result;
	}

	// The first branch is taken when no instrument side is generation 7.1 or later; the manager
	// facade then acts as the engine.
	private IFeedbackPathAnalyzerMeasurementEngine GetMeasurementEngine(ExportSideableDeviceDataParameters sideableDeviceData)
	{
		if (!IsMeasurementPerformedOnInstrument(sideableDeviceData.InstrumentSelection))
		{
			IFeedbackPathAnalyzerMeasurementEngine value = feedbackPathAnalyzerManagerFacade.Value;
			return value;
		}
		return feedbackPathAnalyzerMeasurementEngine.Value;
	}

	public bool IsMeasurementPerformedOnInstrument(Sideable<InstrumentSelectionData> instrumentSelection)
	{
		// A single side at generation 7.1 or later is enough to return true.
		return instrumentSelection.Any((InstrumentSelectionData x) => x.IsGenerationOrLater(new Version(7, 1)));
	}
}
