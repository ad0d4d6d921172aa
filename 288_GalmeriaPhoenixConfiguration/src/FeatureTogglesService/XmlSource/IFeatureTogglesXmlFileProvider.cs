using System.Xml.Linq;

namespace Galmeria.Phoenix.Configuration.FeatureTogglesService.XmlSource
{
    /// <summary>
    /// IFeatureTogglesXmlFileProvider definition.
    /// </summary>
    public interface IFeatureTogglesXmlFileProvider
    {
        /// <summary>
        /// Loads the feature toggle xml definition file.
        /// </summary>
        XElement LoadFile();
    }
}
