/*
 * Declares one transform that turns an XElement into a feature-toggle-processed XElement.
 */
using System.Xml.Linq;

namespace Galmeria.Phoenix.Configuration.FeatureToggles
{
	public interface IXmlFeatureTogglesProcessor
	{
		XElement ProcessXmlFeatureToggles(XElement element);
	}
}
