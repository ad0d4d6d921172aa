/*
 * Polls the in-situ audiometry manager for the current session's noise level and raises
 * NoiseLevelChanged after each tick. A reading is rated Warning when it exceeds a threshold taken
 * from the Poor noise rating. Calibrate reads the rating set, publishes the bounds through
 * Calibrated and replaces the noise event object; Initialize calls it before polling.
 */
namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;

using System;
using ApplicationCore;
using BusinessLogic.InSituAudiometryManager;
using Galmeria.Phoenix.Application.ApplicationCore;

public class InSituNoiseLevelIndicatorTimer : PollTimerBase
{
	private readonly Lazy<IInSituAudiometryManager> insituAudiometryManager;
	private readonly Func<string> activeSessionId;
	/// <summary>
	/// One instance is mutated and raised on every tick, so subscribers receive the same object
	/// each time.
	/// </summary>
	private InSituNoiseLevelEventArgs noiseLevelEventArgs;
	private InSituNoiseLevelCalibrationEventArgs noiseLevelCalibrationEventArgs;

	/// <summary>
	/// The empty default handlers let the events be raised without a null check.
	/// </summary>
	public event EventHandler<InSituNoiseLevelEventArgs> NoiseLevelChanged =
		(a, b) => { };

	public event EventHandler<InSituNoiseLevelCalibrationEventArgs> Calibrated =
		(a, b) => { };

	public InSituNoiseLevelIndicatorTimer(Lazy<IInSituAudiometryManager> insituAudiometryManager, Func<string> activeSessionId, ITimerProvider dispatcherTimerProvider, int noiseLevelPollInterval) : base(dispatcherTimerProvider, noiseLevelPollInterval)
	{
		this.insituAudiometryManager = insituAudiometryManager;
		this.activeSessionId = activeSessionId;
	}

	protected override void Initialize()
	{
		base.Initialize();
		this.Calibrate();
	}

	public void Calibrate()
	{
		string sessionId = this.activeSessionId();
		var calibrationEventArgs = new InSituNoiseLevelCalibrationEventArgs();

		InSituAudiometryNoiseRatingConfigurationSet set = this.insituAudiometryManager.Value.GetInSituAudiometryNoiseRatingSet(sessionId);
		// The lower and upper bounds of the Good rating become the range a noise reading can take.
		InSituAudiometryNoiseRatingConfiguration configuration = set[InSituAudiometryNoiseRating.Good];
		calibrationEventArgs.MaximumPossibleNoiseValue = configuration.MaxLevel;
		calibrationEventArgs.MinimumPossibleNoiseValue = configuration.MinLevel;

		configuration = set[InSituAudiometryNoiseRating.Poor];
		// Both values come from the upper bound of the Poor rating; above it a reading becomes a
		// warning.
		calibrationEventArgs.MinimumNoiseValue = configuration.MaxLevel;
		calibrationEventArgs.NoiseLevelSafeValue = configuration.MaxLevel;

		this.noiseLevelEventArgs = new InSituNoiseLevelEventArgs();
		this.noiseLevelCalibrationEventArgs = calibrationEventArgs;

		this.Calibrated(this, this.noiseLevelCalibrationEventArgs);
	}

	protected override void TimerElapsed()
	{
		// On error only the timeout flag is set; the last reading and severity stay as they were,
		// and the event is raised either way.
		this.insituAudiometryManager.Value.GetNoiseLevel(this.activeSessionId()).WhenSuccess(
				noiseValue =>
				{
					this.noiseLevelEventArgs.NoiseValue = noiseValue;
					// Only a strictly greater reading warns: with a safe value of 60, a reading of
					// 61 gives Warning and 60 gives Normal.
					this.noiseLevelEventArgs.NoiseLevelSeverity = this.noiseLevelEventArgs.NoiseValue > this.noiseLevelCalibrationEventArgs.NoiseLevelSafeValue ? Severity.Warning : Severity.Normal;
					this.noiseLevelEventArgs.IsTimeoutError = false;
				})
			.WhenError(_ => { this.noiseLevelEventArgs.IsTimeoutError = true; });

		this.NoiseLevelChanged(this, this.noiseLevelEventArgs);
	}

	protected override void Stopped()
	{
		base.Stopped();
		// Stopping zeroes the reading and clears the timeout flag but leaves the severity, then
		// raises one last event.
		this.noiseLevelEventArgs.NoiseValue = 0;
		this.noiseLevelEventArgs.IsTimeoutError = false;
		this.NoiseLevelChanged(this, this.noiseLevelEventArgs);
	}
}
