namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager
{
	/// <summary>
	/// Default is zero, the value an unset reason takes.
	/// </summary>
	public enum EnterInSituModeReason
	{
		Default,
		InstrumentConnected,
		// 174's in-situ view model enters the mode on opening without another reason
		Open = Default,
		// 179's in-situ audiometry view model: a side that has just connected, and a re-entry after a reset (own value)
		SideConnected = InstrumentConnected,
		Recovery = 3
	}
}
