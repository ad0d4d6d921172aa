/*
 * Supplies the technology level configuration as a singleton. On the first request it fetches the
 * TechnologyLevelFeatures document for the FirmwareUpgradeManager component, deserializes it into
 * a TechnologyLevelDetailsCollection and caches the result for all later calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DemoFlex
{
    [Export(typeof(ITechnologyLevelService), IsSingleton = true)]
    public class TechnologyLevelService : ITechnologyLevelService
    {
        const string ComponentName = @"FirmwareUpgradeManager";
        const string DocumentName = @"TechnologyLevelFeatures";

        private readonly IQueryComponentConfiguration componentConfiguration;

        /// <summary>
        /// Lazy&lt;T&gt; with a factory and default thread safety runs the loader once. It caches a
        /// null result, so a missing document is not fetched again, and it also caches any
        /// exception the loader throws.
        /// </summary>
        private Lazy<TechnologyLevelDetailsCollection> techLevelDetails;

        [ImportingConstructor]
        public TechnologyLevelService(IQueryComponentConfiguration componentConfiguration)
        {
            this.componentConfiguration = componentConfiguration;
            techLevelDetails = new Lazy<TechnologyLevelDetailsCollection>(() => TryGetTechnologyLevelsDetails());
        }

        /// <summary>
        /// May return null when the configuration document was absent.
        /// </summary>
        public TechnologyLevelDetailsCollection GetTechLevelDetails()
        {
            return techLevelDetails.Value;
        }

        private TechnologyLevelDetailsCollection TryGetTechnologyLevelsDetails()
        {
            // Get configurations
            TechnologyLevelDetailsCollection dems = null;
            XElement configDoc = this.componentConfiguration.GetConfigurationDocument(ComponentName, DocumentName);

            if (configDoc == null)
            {
                // No document means no collection; this null becomes the cached value.
                return null;
            }

            // Serializer object.
            var ser = new XmlSerializer(typeof(TechnologyLevelDetailsCollection));

            // Populate from config file.
            using (StringReader sr = new StringReader(configDoc.ToString()))
            {
                // The element's XML text is parsed again; a root other than Configuration makes
                // XmlSerializer throw InvalidOperationException, which the Lazy then rethrows on
                // every request.
                dems = (TechnologyLevelDetailsCollection)ser.Deserialize(sr);
            }

            return dems;
        }
    }
}
