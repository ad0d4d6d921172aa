/*
 * Exposes the application's feature toggles and XML toggle processing as one singleton. The
 * constructor chains three sources in precedence order: XML, then the variability model, then the
 * hardcoded source. It wraps that chain in a cache and builds the XML processor on top of the
 * cached service, so toggle queries and XML processing see the same memoized answers.
 */
using Syrora.MpConfig;
using Syrora.MpConfig.Composition;
using Microsoft.Extensions.Logging;
using System;
using System.Xml.Linq;
using Galmeria.Phoenix.Configuration.FeatureTogglesService.FsvmSource;
using Galmeria.Phoenix.Configuration.FeatureTogglesService.HardcodedSource;
using Galmeria.Phoenix.Configuration.FeatureTogglesService.XmlSource;
using Galmeria.Phoenix.Configuration.FeatureToggles.Logging;

namespace Galmeria.Phoenix.Configuration.FeatureToggles
{
    [Export(new[] { typeof(IQueryFeatureTogglesConfiguration), typeof(IXmlFeatureTogglesProcessor) }, IsSingleton = true)]
    public class FeatureTogglesService : IQueryFeatureTogglesConfiguration, IXmlFeatureTogglesProcessor
    {
        private readonly IFeatureTogglesService<FeatureName> internalFeatureToggleService;

        private readonly IXmlFeatureTogglesProcessor xmlFeatureTogglesProcessor;

        [ImportingConstructor]
        public FeatureTogglesService(
            IFsvmNameMappingSource fsvmNameMappingSource,
            IFeatureTogglesXmlFileProvider featureTogglesXmlFileProvider,
            IKnowFeatureToggleLoggingEnabled knowFeatureToggleLoggingEnabled,
            Lazy<IQueryVariabilityModel> queryVariabilityModel,
            [Instance(IsOptional = true)] ILoggerFactory loggerFactory)
        {
            // Only the three sources get this wrapper, which checks the logging-enabled flag for
            // trace, debug and information messages; the chain and the processor receive the plain
            // factory, which may be null.
            var internalLoggerFactory = new FeatureToggleLoggerFactory(loggerFactory, knowFeatureToggleLoggingEnabled);

            var xmlImplementation = new FeatureTogglesXmlImplementation<FeatureName>(internalLoggerFactory, featureTogglesXmlFileProvider);
            var fsvmImplementation = new FeatureToggleFsvmImplementation<FeatureName>(queryVariabilityModel, fsvmNameMappingSource, internalLoggerFactory);
            // The hardcoded source receives this instance, so any toggle it looks up goes back
            // through IsEnabled and the cache.
            var hardcodedImplementation = new HardcodedFeatureTogglesImplementation(internalLoggerFactory, this);

            internalFeatureToggleService = new FeatureTogglesService<FeatureName>(
                new IFeatureTogglesImplementation<FeatureName>[]
                {
                    xmlImplementation, fsvmImplementation, hardcodedImplementation
                },
                loggerFactory);

            // Reassigning wraps the uncached chain, so each feature is resolved at most once per
            // singleton.
            internalFeatureToggleService = new CachingFeatureTogglesService<FeatureName>(internalFeatureToggleService);

            xmlFeatureTogglesProcessor = new XmlFeatureTogglesProcessor<FeatureName>(internalFeatureToggleService, loggerFactory);
        }

        public bool IsEnabled(FeatureName featureName) => internalFeatureToggleService.IsEnabled(featureName);

        public XElement ProcessXmlFeatureToggles(XElement element) => xmlFeatureTogglesProcessor.ProcessXmlFeatureToggles(element);
    }
}
