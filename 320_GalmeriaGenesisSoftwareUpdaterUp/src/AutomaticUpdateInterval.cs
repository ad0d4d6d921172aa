/*
 * Two choices for how often automatic update checks run; Preferences defaults to Weekly.
 */
namespace Galmeria.Genesis.SoftwareUpdater.UpdateController
{
	public enum AutomaticUpdateInterval
	{
		Daily = 1,
		Weekly = 7
	}
}
