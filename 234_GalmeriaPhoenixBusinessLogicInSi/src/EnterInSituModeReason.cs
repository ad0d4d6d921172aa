namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager
{
	/// <summary>
	/// Default is zero, the value an unset reason takes.
	/// </summary>
	public enum EnterInSituModeReason
	{
		Default,
		InstrumentConnected
	}
}
