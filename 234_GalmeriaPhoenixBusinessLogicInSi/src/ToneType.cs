/*
 * The tone shapes a caller passes to PlayTone, along with frequency and level.
 */
namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager
{
	public enum ToneType
	{
		Continuous,
		Pulsed,
		Warble
	}
}
