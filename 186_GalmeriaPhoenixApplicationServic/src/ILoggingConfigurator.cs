/*
 * Reads and writes logging settings keyed by ConfigurationSetting for a named appender, defaulting
 * to "LogFile". It can also insert a new element after an existing one, and Save is a separate
 * call made after edits.
 */
using System;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
	public interface ILoggingConfigurator
	{
		void SetSettingValue(ConfigurationSetting configurationSetting, Object value, string appenderName = "LogFile");

		void AddElementAfter(ConfigurationSetting configurationSettingExisting, ConfigurationSetting configurationSettingToAdd, 
			Object value, string appenderName = "LogFile");

		Object GetSettingValue(ConfigurationSetting configurationSetting, string appenderName = "LogFile");

		void Save();
	}
}
