namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager
{
	/// <summary>
	/// Explicit values keep the numbers fixed if members are reordered.
	/// </summary>
	public enum InSituModeStatus
	{
		Disabled = 0,
		Enabled = 1,
		Faulted = 2,
		// The names the application reads for the same states (the in-situ manager reports them).
		InSitu = Enabled,
		Stopped = Disabled,
		Error = Faulted
	}
}
