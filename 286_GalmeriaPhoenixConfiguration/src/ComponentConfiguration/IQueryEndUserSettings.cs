/*
 * Declares queries on a HipcConfiguration: whether any shared end-user settings are supported, and
 * their map as an XElement.
 */
using System.Xml.Linq;

namespace Galmeria.Phoenix.Configuration.ComponentConfiguration
{
	public interface IQueryEndUserSettings
	{
		bool IsAnySharedEndUserSettingsSupported(HipcConfiguration hipcConfiguration);
		XElement GetSharedEndUserSettingsMap(HipcConfiguration hipcConfiguration);
	}
}
