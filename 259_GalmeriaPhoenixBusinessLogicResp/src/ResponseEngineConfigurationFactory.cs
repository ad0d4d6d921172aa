/*
 * Provides the response engine configuration as a singleton, built once, on the first read of
 * Configuration, through a Lazy. Building asks GetXmlConfigurationParameters for an XML root
 * element and passes the result to the injected factory delegate. If that delegate throws, the
 * fixed ResponseEngineConfigurationFallback is returned instead. The XML search tries three
 * sources in a fixed order and stops at the first one that yields an element.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    [Export(typeof(ResponseEngineConfigurationFactory), IsSingleton = true)]
    internal class ResponseEngineConfigurationFactory : ILoggable
    {
        #region fields and logging beginning

        private readonly ResponseEngineConfigurationXml.Factory factory;
        private readonly IQueryComponentConfiguration componentConfiguration;
        private readonly Lazy<IResponseEngineConfiguration> configuration;

        #endregion

        #region constructor
        [ImportingConstructor]
        public ResponseEngineConfigurationFactory(ResponseEngineConfigurationXml.Factory factory, IQueryComponentConfiguration componentConfiguration, [Instance(IsOptional = true)] ILogging<ResponseEngineConfigurationFactory> logging = null)
        {
            Logging = logging;
            this.factory = factory;
            this.componentConfiguration = componentConfiguration;
            // The Lazy defers all configuration loading until Configuration is first read, then
            // hands back the same instance on every later read.
            configuration = new Lazy<IResponseEngineConfiguration>(CreateConfiguration);
        }
        #endregion

        #region interfaces realize

        #region ILoggable
        public ILogging Logging { get; private set; }
        #endregion

        #region IResponseEngineConfigurationFactory
        public IResponseEngineConfiguration Configuration => configuration.Value;
        #endregion

        #endregion

        #region private

        private IResponseEngineConfiguration CreateConfiguration()
        {
            try
            {
                // GetXmlConfigurationParameters returns null when no source yields an element, and
                // that null is passed to the factory unchanged.
                return factory(GetXmlConfigurationParameters());
            }
            catch (Exception e)
            {
                this.Log().Error("Exception by creating configuration -> use fallback configuration", e);
            }
            return new ResponseEngineConfigurationFallback();
        }

        private ResponseEngineConfigurationXmlParameters GetXmlConfigurationParameters()
        {
            // Sources in order: the component document ResponseEngine/Configuration, then the
            // embedded Configuration.Configuration.xml resource, then the component document
            // ResponseEngine/SupportedResponseCurves. A null result without an exception moves on
            // to the next source without logging a warning.
            try
            {
                XElement element = componentConfiguration.GetConfigurationDocument("ResponseEngine", "Configuration");

                if (element != null)
                {
                    return new ResponseEngineConfigurationXmlParameters { RootElement = element };
                }
            }
            catch (Exception)
            {
                this.Log().Warn("Unable to load component configuration -> try to load embedded configuration");
            }

            try
            {
                // The resource name is resolved relative to the namespace of GetType(), so moving
                // this class to another namespace changes which resource is looked up.
                return new ResponseEngineConfigurationXmlParameters {RootElement = XElement.Load(typeof(ResponseEngineConfigurationFactory).Assembly.GetManifestResourceStream(GetType(), "Configuration.Configuration.xml"))};
            }
            catch (Exception)
            {
                this.Log().Warn("Unable to load embedded configuration -> try to load old supported response curves component configuration");
            }

            try
            {
                XElement element = componentConfiguration.GetConfigurationDocument("ResponseEngine", "SupportedResponseCurves");

                if (element != null)
                {
                    return new ResponseEngineConfigurationXmlParameters { RootElement = element };
                }
            }
            catch (Exception)
            {
                // nothing to do here
            }

            // Reached only when all three sources have thrown or returned null.
            return null;
        }
        #endregion
    }
}
