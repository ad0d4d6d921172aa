/*
 * Log severities: Verbose, Warning and Information are aliases that share the Trace, Warn and Info
 * values.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
	public enum Level
	{
		Trace,
		Info,
		Debug,
		Warn,
		Error,
		Fatal,
		Verbose = Trace,
		Warning = Warn,
		Information = Info // 179 SaveSettingsViewModel's log level
	}
}
