/*
 * Maps raw hardware identifiers to a legacy product model and style name, using a backend document
 * that is fetched on first use and kept for the life of the service. The lookup needs the
 * manufacturer to be listed and a product model that matches both family bytes; the style is
 * optional.
 */
using System.Globalization;
using Microsoft.Extensions.Logging;

namespace Galmeria.Phoenix.Configuration.LegacyHandling
{
    using System;
    using System.Linq;
    using System.Xml.Linq;

    using Syrora.MpConfig.Composition;
    using Syrora.MpConfig.Core;

    [Export(typeof(ILegacyHandling), IsSingleton = true)]
    public class LegacyHandlingService : ILegacyHandling
    {
        private readonly ILoggerFactory? loggerFactory;
        private ILogger? logger;

        private XElement? hardwareValuesCache;
        private ILogger? Logger => logger ??= loggerFactory?.CreateLogger<LegacyHandlingService>();
        private IConfigurationBackendReaderService BackendReaderService { get; }

        [ImportingConstructor]
        public LegacyHandlingService(IConfigurationBackendReaderService backendReaderService, [Instance(IsOptional = true)] ILoggerFactory? loggerFactory)
        {
            this.loggerFactory = loggerFactory;
            this.BackendReaderService = backendReaderService;

            // A null reader makes the constructor log and throw, so no service is created without
            // one.
            if (backendReaderService == null)
            {
                var exception = new ArgumentException("ConfigurationBackend Service can't be null", nameof(backendReaderService));
                Logger?.LogError(exception.GetDetailedException(printStackTrace: true));
                throw exception;
            }
        }

        public LegacyInstrument? GetInstrumentFromHardwareValues(uint manufacturer, uint familyIdB0, uint familyIdB1, uint style, uint options)
        {
            // Disposed at the end of the method; with no logger factory the sensor is null, which
            // a using statement allows.
            using var sensor = loggerFactory?.CreatePerformanceSensor("LegacyHandlingService", "GetInstrumentFromHardwareValues");

            // Retrieved once and reused by later calls, so backend changes made after that are not
            // seen.
            this.hardwareValuesCache ??= this.BackendReaderService.RetrieveDocument("PlatformConfiguration.LegacyHardwareValues");

            // Invariant-culture strings match attributes by exact text: for example, manufacturer
            // 12 matches Id 12 but not 012.
            var manufacturerStr = manufacturer.ToString(CultureInfo.InvariantCulture);
            var styleStr = style.ToString(CultureInfo.InvariantCulture);
            var familyB0Str = familyIdB0.ToString(CultureInfo.InvariantCulture);
            var familyB1Str = familyIdB1.ToString(CultureInfo.InvariantCulture);

            // Get all the manufacturers and check whether we have the one we look for
            if (this.hardwareValuesCache.Elements("Legacy.Manufacturer").SingleOrDefault(m => m.Attribute("Id").Value == manufacturerStr) == null)
            {
                return null;
            }

            // Get all the product models and check whether we have the one we look for
            var product = this.hardwareValuesCache.Elements("Legacy.ProductModel").SingleOrDefault(pm => pm.Attribute("FamilyIdB0").Value == familyB0Str && pm.Attribute("FamilyIdB1").Value == familyB1Str);
            // Reaching here means the manufacturer is listed. The product is matched on both
            // family bytes alone, and SingleOrDefault throws if two models match, for example two
            // entries with FamilyIdB0 2 and FamilyIdB1 3.
            if (product == null)
            {
                return null;
            }

            // Get all the styles and check whether we have the one we look for
            var styleElement = this.hardwareValuesCache.Elements("Legacy.Style").SingleOrDefault(s => s.Attribute("Id")?.Value == styleStr);

            // An unknown style still returns an instrument, with Style set to an empty string.
            return new LegacyInstrument()
            {
                ProductModel = product.Attribute("Id").Value,
                Style = styleElement?.Attribute("Value").Value ?? string.Empty
            };
        }
    }
}
