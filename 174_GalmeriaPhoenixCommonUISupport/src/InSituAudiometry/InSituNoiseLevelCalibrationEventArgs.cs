/*
 * Carries the noise bounds that a calibration yields: the possible reading range and the warning
 * threshold.
 */
namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;

using System;

public class InSituNoiseLevelCalibrationEventArgs : EventArgs
{
	public double MinimumPossibleNoiseValue { get; set; }

	public double MaximumPossibleNoiseValue { get; set; }

	public double MinimumNoiseValue { get; set; }

	public double NoiseLevelSafeValue { get; set; }
}
