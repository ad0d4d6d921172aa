namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager
{
	/// <summary>
	/// Default is zero, the value an unset reason takes.
	/// </summary>
	public enum ExitInSituModeReason
	{
		Default,
		InstrumentNotConnected,
		EnabledNoiseLevelMeter,
		// 174's in-situ view model leaves the mode on closing, or because the side's instrument was disconnected (DetectAndConnect)
		Close = Default, DetectAndConnect = InstrumentNotConnected,
		// 179's in-situ audiometry module and view model: an exit reported as manual, an exit on a refresh (own value)
		Manual = Default,
		Recovery = 4
	}
}
