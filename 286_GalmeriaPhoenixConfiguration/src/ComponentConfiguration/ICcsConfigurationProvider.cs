/*
 * Declares one synchronous call that returns environment configuration as an XElement tree.
 */
using System.Xml.Linq;

namespace Galmeria.Phoenix.Configuration.ComponentConfiguration
{
	public interface ICcsConfigurationProvider
	{
		XElement GetCcsEnvironmentConfiguration();
	}
}
