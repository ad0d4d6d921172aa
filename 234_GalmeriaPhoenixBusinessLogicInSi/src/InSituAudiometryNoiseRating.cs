namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager
{
	/// <summary>
	/// Any is zero, so an unset rating reads as Any.
	/// </summary>
	public enum InSituAudiometryNoiseRating
	{
		Any,
		Good,
		Acceptable,
		Poor,
		// 174's noise level indicator reads the rating set's low (good) and high (poor) noise ratings
		Low = Good, High = Poor
	}
}
