/*
 * Application kinds parsed from the AppInfo_ApplicationType setting, numbered from zero.
 */
namespace Syrora.OneApp.Lib.Configuration.Configuration
{
	public enum ApplicationType
	{
		Unknown,
		FittingSystem,
		FwUpdaterApp,
		OneApp,
		Cathi
	}
}
