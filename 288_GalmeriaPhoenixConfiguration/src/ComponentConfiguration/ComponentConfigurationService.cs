/*
 * Looks up a named XML configuration document for a component. Both public queries build a dotted
 * key from the component and document names and fetch the document from the backend reader. The
 * result then goes through the XML feature-toggle processor before it is returned. The strict
 * query uses RetrieveDocument, and the lenient one uses TryRetrieveDocument. The class is exported
 * as a singleton, and its logger is created lazily from an optional logger factory.
 */
using System;
using System.Globalization;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using Microsoft.Extensions.Logging;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.Configuration.WebSockets;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Galmeria.Phoenix.Configuration.ComponentConfiguration
{
    [Export(typeof(IQueryComponentConfiguration), IsSingleton = true)]
    public class ComponentConfigurationService : IQueryComponentConfiguration
    {
        #region Class members

        private readonly ILoggerFactory loggerFactory;
        private ILogger? logger;

        /// <summary>
        /// The logger is created on first use and cached. It stays null when no factory was
        /// supplied, which is why callers use Logger?.
        /// </summary>
        private ILogger Logger => logger ??= loggerFactory?.CreateLogger<ComponentConfigurationService>();

        private IConfigurationBackendReaderService BackendReaderService { get; }

        private IXmlFeatureTogglesProcessor XmlFeatureTogglesProcessor { get; }

        #endregion

        [ImportingConstructor]
        public ComponentConfigurationService(IConfigurationBackendReaderService backendReaderService, IXmlFeatureTogglesProcessor xmlFeatureTogglesProcessor, [Instance(IsOptional = true)]ILoggerFactory? loggerFactory)
        {
            this.loggerFactory = loggerFactory;
            XmlFeatureTogglesProcessor = xmlFeatureTogglesProcessor;
            BackendReaderService = backendReaderService;

            // Only the backend reader is checked. The error is logged before the throw, so a
            // failed construction reaches the log when a factory exists.
            if (BackendReaderService == null)
            {
                var ex = new ArgumentException("ConfigurationBackend Service can't be null", nameof(backendReaderService));
                Logger?.LogError(ExceptionExtensions.GetDetailedException(ex));

                throw ex;
            }
        }

        #region IQueryComponentConfiguration Members

        public System.Xml.Linq.XElement GetConfigurationDocument(string componentName, string documentName)
        {
            // The sensor is disposed when the method returns, so it spans the whole lookup. With
            // no logger factory it is null, and the using statement skips disposal.
            using var sensor = loggerFactory?.CreatePerformanceSensor(nameof(ComponentConfigurationService), nameof(GetConfigurationDocument));
            
            return GetDocument(componentName, documentName, true);
        }

        public System.Xml.Linq.XElement TryGetConfigurationDocument(string componentName, string documentName)
        {
            using var sensor = loggerFactory?.CreatePerformanceSensor(nameof(ComponentConfigurationService), nameof(TryGetConfigurationDocument));

            return GetDocument(componentName, documentName, false);
        }

        #endregion

        #region Private methods

        private System.Xml.Linq.XElement? GetDocument(string componentName, string documentName, bool throwExceptionIfNotFound)
        {
            var invariantCulture = CultureInfo.InvariantCulture;
            // Example: component "Shell" and document "Menu" give
            // "PlatformConfiguration.ComponentConfiguration.Shell.Menu". The invariant culture
            // keeps the formatting independent of the current culture.
            string name = string.Format(invariantCulture, "PlatformConfiguration.ComponentConfiguration.{0}.{1}", componentName, documentName);

            var document = throwExceptionIfNotFound
                ? BackendReaderService.RetrieveDocument(name)
                : BackendReaderService.TryRetrieveDocument(name, null);

            // A null from either backend call is returned as is, without toggle processing.
            if (document == null)
            {
                return null;
            }

            return XmlFeatureTogglesProcessor.ProcessXmlFeatureToggles(document);
        }

        #endregion
    }
}
