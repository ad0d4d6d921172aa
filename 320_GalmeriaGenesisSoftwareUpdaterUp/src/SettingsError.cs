/*
 * Two error kinds, telling whether settings failed while loading or while saving.
 */
namespace Galmeria.Genesis.SoftwareUpdater.UpdateController
{
	public enum SettingsError
	{
		Loading,
		Saving
	}
}
