/*
 * Immutable snapshot of a feedback measurement's progress: its status, the measured noise level
 * and the remaining time, all set once by the constructor.
 */
using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

public class FeedbackMeasurementRecord
{
	public readonly MeasurementStatus MeasurementStatus;

	public readonly MeasurementNoiseLevel NoiseLevel;

	public readonly int RemainingTime;

	public FeedbackMeasurementRecord(MeasurementStatus measurementStatus, MeasurementNoiseLevel noiseLevel, int remainingTime)
	{
		MeasurementStatus = measurementStatus;
		NoiseLevel = noiseLevel;
		RemainingTime = remainingTime;
	}
}
