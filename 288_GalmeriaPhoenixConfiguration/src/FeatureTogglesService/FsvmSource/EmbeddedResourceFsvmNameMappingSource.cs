/*
 * Reads the FSVM name mapping XML from a resource embedded in this assembly and returns its root
 * element, parsing it afresh on each call.
 */
using Syrora.MpConfig.Composition;
using System.Xml.Linq;

namespace Galmeria.Phoenix.Configuration.FeatureTogglesService.FsvmSource
{
    [Export(typeof(IFsvmNameMappingSource), IsSingleton = true)]
    public class EmbeddedResourceFsvmNameMappingSource : IFsvmNameMappingSource
    {
        private const string FsvmMappingResourceName = $"Galmeria.Phoenix.Configuration.FeatureToggles.FeatureToggleFsvmNameMapping.xml";

        public XElement GetMappingDefinition()
        {
            // A missing resource gives a null stream, which XElement.Load rejects with an
            // exception.
            return XElement.Load(typeof(EmbeddedResourceFsvmNameMappingSource).Assembly.GetManifestResourceStream(FsvmMappingResourceName));
        }
    }
}
