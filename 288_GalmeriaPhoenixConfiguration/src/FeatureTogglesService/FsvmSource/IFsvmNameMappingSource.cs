using System.Xml.Linq;

namespace Galmeria.Phoenix.Configuration.FeatureTogglesService.FsvmSource
{
    /// <summary>
    /// IFsvmNameMappingSource definition.
    /// </summary>
    public interface IFsvmNameMappingSource
    {
        /// <summary>
        /// Xml document containing FSVM name definitions.
        /// </summary>
        XElement GetMappingDefinition();
    }
}
