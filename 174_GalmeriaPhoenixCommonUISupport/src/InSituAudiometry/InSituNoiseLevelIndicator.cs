/*
 * Monitors the in-situ noise level by polling through an InSituNoiseLevelIndicatorTimer, whose
 * events it passes straight through to subscribers. StartExecution unmutes any muted side before
 * polling begins. StopExecution stops polling and then puts back the stored mute state, but only
 * if a side was unmuted.
 */
namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;

using System;

using BusinessLogic.InSituAudiometryManager;
using Composition;

[Export(typeof(IInSituNoiseLevelIndicator), IsSingleton = false)]
public class InSituNoiseLevelIndicator : IInSituNoiseLevelIndicator
{
	/// <summary>
	/// Created in the constructor, so subscribing to either event works before StartExecution.
	/// </summary>
	private InSituNoiseLevelIndicatorTimer pollTimer;
	private Lazy<IMuteSupport> muteSupport;
	private Lazy<IFittingSupport> fittingSupport;
	/// <summary>
	/// Set when either side was unmuted and cleared after restoring, so a second StopExecution
	/// restores nothing.
	/// </summary>
	private bool shouldRestoreMuteState;

	public event EventHandler<InSituNoiseLevelEventArgs> NoiseLevelChanged
	{
		add => this.pollTimer.NoiseLevelChanged += value;
		remove => this.pollTimer.NoiseLevelChanged -= value;
	}

	public event EventHandler<InSituNoiseLevelCalibrationEventArgs> Calibrated
	{
		add => this.pollTimer.Calibrated += value;
		remove => this.pollTimer.Calibrated -= value;
	}

	private const int NoiseLevelMonitorInterval = 300;

	[ImportingConstructor]
	public InSituNoiseLevelIndicator(Lazy<IInSituAudiometryManager> insituAudiometryManager, Lazy<IFittingSupport> fittingSupport, Lazy<IMuteSupport> muteSupport, ITimerProvider dispatcherTimerProvider)
	{
		this.fittingSupport = fittingSupport;
		this.muteSupport = muteSupport;
		// The session id is read through a delegate on each use, so the timer follows the current
		// fitting session.
		this.pollTimer = new InSituNoiseLevelIndicatorTimer(insituAudiometryManager, () => fittingSupport.Value.SessionId, dispatcherTimerProvider, NoiseLevelMonitorInterval);
	}

	public void Calibrate()
	{
		this.pollTimer.Calibrate();
	}

	public void StartExecution()
	{
		// Unmuting comes before the timer starts so no poll runs while a side is still muted.
		this.SetupMuteState();
		this.pollTimer.Start();
	}

	public void StopExecution()
	{
		this.pollTimer.Stop();
		this.RestoreMuteState();
	}

	/// <summary>
	/// While we measure the instruments must not be muted. The mute state is stored first so that it
	/// can be restored when the measurement stops, if it was changed.
	/// </summary>
	private void SetupMuteState()
	{
		this.muteSupport.Value.StoreMuteState(this.fittingSupport.Value.SessionId);
		this.SetMuteIfNeeded(StrictSide.Left);
		this.SetMuteIfNeeded(StrictSide.Right);
	}

	private void SetMuteIfNeeded(StrictSide side)
	{
		if (this.muteSupport.Value.IsMuted(this.fittingSupport.Value.SessionId, side))
		{
			this.shouldRestoreMuteState = true;
			this.muteSupport.Value.SetMuteState(this.fittingSupport.Value.SessionId, side, false);
		}
	}

	private void RestoreMuteState()
	{
		if (this.shouldRestoreMuteState)
		{
			this.muteSupport.Value.RestoreMuteState(this.fittingSupport.Value.SessionId);
			this.shouldRestoreMuteState = false;
		}
	}
}
