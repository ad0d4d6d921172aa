/*
 * Named grades of ambient noise that a noise rating configuration pairs with level bounds.
 */
namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager
{
	public enum InSituAudiometryNoiseRating
	{
		Any,
		Good,
		Acceptable,
		Poor
	}
}
