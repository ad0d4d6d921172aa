namespace Galmeria.Phoenix.BusinessLogic.ResponseManager
{
    using System;
    using ApplicationService.LoggingService;
    using Configuration.ComponentConfiguration;
    using Phoenix.Composition;



    /// <summary>
    /// Factory for <see cref="IResponseManagerConfiguration" />.
    /// </summary>
    [Export(typeof(ResponseManagerConfigurationFactory), IsSingleton = false)]
    internal class ResponseManagerConfigurationFactory : ILoggable
    {
        /// <summary>
        /// The xml factory.
        /// </summary>
        private readonly ResponseManagerConfigurationXml.Factory factory;

        /// <summary>
        /// The queryComponentConfiguration.
        /// </summary>
        private readonly IQueryComponentConfiguration componentConfiguration;

        /// <summary>
        /// The configuration.
        /// </summary>
        private readonly Lazy<IResponseManagerConfiguration> configuration;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResponseManagerConfigurationFactory" /> class.
        /// </summary>
        /// <param name="factory">The factory.</param>
        /// <param name="componentConfiguration">The componentConfiguration.</param>
        /// <param name="logging">The logging.</param>
        [ImportingConstructor]
        public ResponseManagerConfigurationFactory(ResponseManagerConfigurationXml.Factory factory, IQueryComponentConfiguration componentConfiguration, [Instance(IsOptional = true)] ILogging<ResponseManagerConfigurationFactory> logging = null)
        {
            this.Logging = logging;
            // Created before the fields are assigned, but CreateConfiguration runs only on the
            // first Configuration access, by which time factory and componentConfiguration are
            // set. Lazy's default mode makes creation thread-safe and runs it once.
            this.configuration = new Lazy<IResponseManagerConfiguration>(this.CreateConfiguration);
            this.factory = factory;
            this.componentConfiguration = componentConfiguration;
        }

        /// <inheritdoc />
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <value>
        /// The configuration.
        /// </value>
        public IResponseManagerConfiguration Configuration => this.configuration.Value;

        /// <summary>
        /// Creates the configuration.
        /// </summary>
        /// <returns>Creates the response  manager configuration. If it fails, fallback configuration  will be used.</returns>
        private IResponseManagerConfiguration CreateConfiguration()
        {
            try
            {
                // A missing document makes GetXmlConfigurationParameters return null, and that
                // null is passed on to the factory; any exception the factory throws falls back
                // instead.
                return this.factory(this.GetXmlConfigurationParameters());
            }
            catch (Exception ex)
            {
                this.Log().Error("Exception by creating configuration -> use fallback configuration", ex);
            }

            // The fallback is cached by the Lazy, so a failed load is not retried for this factory
            // instance.
            return new ResponseManagerConfigurationFallback();
        }

        /// <summary>
        /// Gets the XML configuration parameters.
        /// </summary>
        /// <returns>The XML configuration parameters.</returns>
        private ResponseManagerConfigurationXmlParameters GetXmlConfigurationParameters()
        {
            // Reads the "Configuration" document of the "ResponseManager" component.
            var doc = componentConfiguration.GetConfigurationDocument("ResponseManager", "Configuration");

            if (doc != null)
            {
                return new ResponseManagerConfigurationXmlParameters { RootElement = doc };
            }

            this.Log().Error("Unable to load component configuration.");
            return null;
        }
    }
}
