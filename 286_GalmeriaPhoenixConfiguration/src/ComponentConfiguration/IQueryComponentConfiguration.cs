/*
 * Declares two lookups of a component's named configuration document as an XElement: a Get variant
 * and a Try variant.
 */
using System.Xml.Linq;

namespace Galmeria.Phoenix.Configuration.ComponentConfiguration
{
	public interface IQueryComponentConfiguration
	{
		XElement GetConfigurationDocument(string componentName, string documentName);

		XElement TryGetConfigurationDocument(string componentName, string documentName);
	}
}
