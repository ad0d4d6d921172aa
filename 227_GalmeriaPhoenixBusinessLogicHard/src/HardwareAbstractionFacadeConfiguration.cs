/*
 * Loads the facade's XML configuration and exposes four string settings: three ASTHI keys and the
 * name of program P1. It tries the component configuration first; if that throws or returns null,
 * it falls back to an embedded resource. The constructor assigns defaults and then calls
 * ParseConfiguration, which overrides each setting on its own. A setting whose element or
 * attribute is missing keeps its default and logs a warning. Only a failure to load the embedded
 * resource escapes the constructor.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    [Export(typeof(IHardwareAbstractionFacadeConfiguration), IsSingleton = true)]
    public class HardwareAbstractionFacadeConfiguration : IHardwareAbstractionFacadeConfiguration, ILoggable
    {
        /// <summary>
        /// These fields start with the constructor defaults and are replaced only when
        /// ParseConfiguration reads the matching attribute.
        /// </summary>
        private string aSTHIIGMaxCenterFrequenciesKey;
        private string aSTHIIGMaxCrossoverFrequenciesKey;
        private string aSTHIGainMPOCenterFrequenciesKey;
        private string programStringP1;
        private readonly IQueryComponentConfiguration componentConfiguration;
        /// <summary>
        /// Serves as both arguments to GetConfigurationDocument and as the base of the embedded
        /// resource name.
        /// </summary>
        private const string CONFIGURATION_FILENAME = "HardwareAbstractionFacade";

        private const string XML_TagName_Configuration = "Configuration";
        private const string XML_TagName_ASTHI = "ASTHI";
        private const string XML_TagName_IGMaxCrossoverFrequenciesKey = "IGMaxCrossoverFrequenciesKey";
        private const string XML_TagName_IGMaxCenterFrequenciesKey = "IGMaxCenterFrequenciesKey";
        private const string XML_TagName_GainMPOCenterFrequenciesKey = "GainMPOCenterFrequenciesKey";
        private const string XML_TagName_ProgramNames = "ProgramNames";
        private const string XML_TagName_P1 = "P1";
        /// <summary>
        /// Each setting is read from this attribute on its leaf element, for example &lt;P1
        /// value="..."/&gt; under ProgramNames.
        /// </summary>
        private const string XML_AttributeName_Value = "value";

        /// <summary>
        /// Gets the logging interface.
        /// </summary>
        /// <value>
        /// The logging interface.
        /// </value>
        public ILogging Logging { get; private set; }
        public string ASTHIIGMaxCenterFrequenciesKey => aSTHIIGMaxCenterFrequenciesKey;
        public string ASTHIIGMaxCrossoverFrequenciesKey => aSTHIIGMaxCrossoverFrequenciesKey;
        public string ASTHIGainMPOCenterFrequenciesKey => aSTHIGainMPOCenterFrequenciesKey;
        public string ProgramStringP1 => programStringP1;

        [ImportingConstructor]
        public HardwareAbstractionFacadeConfiguration(IQueryComponentConfiguration componentConfiguration, [Instance(IsOptional = true)] ILogging<HardwareAbstractionFacadeConfiguration> logging = null)
        {
            this.Logging = logging;
            this.componentConfiguration = componentConfiguration;
            // Defaults must be set before ParseConfiguration runs, so that a setting which fails
            // to parse still has a usable value.
            aSTHIIGMaxCenterFrequenciesKey = "ASTHI.IGMaxInterfaceCenterFrequencies";
            aSTHIIGMaxCrossoverFrequenciesKey = "ASTHI.IGMaxInterfaceCrossoverFrequencies";
            aSTHIGainMPOCenterFrequenciesKey = "ASTHI.GainMPOInterfaceCenterFrequencies";
            // The default program name is the tag name itself, "P1".
            programStringP1 = XML_TagName_P1;
            ParseConfiguration();
        }

        protected XElement ReadXmlResource()
        {
            XElement document = null;

            // Any exception from the component configuration is logged and swallowed, so that the
            // embedded resource can be tried next.
            try
            {
                document = componentConfiguration.GetConfigurationDocument(CONFIGURATION_FILENAME, CONFIGURATION_FILENAME);
            }
            catch (System.Exception)
            {
                this.Log().Warn("Unable to load component configuration -> try to load embedded configuration");
            }

            if (document == null)
            {
                try
                {
                    // Path.ChangeExtension gives "HardwareAbstractionFacade.xml". The first
                    // resource whose name ends with that, ignoring case, is chosen. If none
                    // matches, resName is null and GetManifestResourceStream throws, which the
                    // catch below handles.
                    var resName = typeof(HardwareAbstractionFacadeConfiguration).Assembly.GetManifestResourceNames().FirstOrDefault(name => name.EndsWith(Path.ChangeExtension(CONFIGURATION_FILENAME, "xml"), System.StringComparison.OrdinalIgnoreCase));
                    using (var s = typeof(HardwareAbstractionFacadeConfiguration).Assembly.GetManifestResourceStream(resName))
                    {
                        document = XElement.Load(s);
                    }
                }
                catch (System.Exception ex)
                {
                    this.Log().Warn("Unable to load embedded configuration. " + ex.ToString());
                    // The exception is rethrown after logging, so construction of the singleton
                    // fails when no configuration can be loaded at all.
                    throw;
                }
            }
            return document;
        }

        private void ParseConfiguration()
        {
            // This local shadows the injected field. If the root has no Configuration child it is
            // null, and each try block below catches the resulting NullReferenceException.
            var componentConfiguration = ReadXmlResource().Element(XML_TagName_Configuration);
            try
            {
                // A missing ASTHI element, key element or value attribute anywhere in this chain
                // gives null, which leads to an exception caught below.
                var newAttribute = componentConfiguration.Element(XML_TagName_ASTHI).Element(XML_TagName_GainMPOCenterFrequenciesKey).Attribute(XML_AttributeName_Value);
                this.aSTHIGainMPOCenterFrequenciesKey = newAttribute.Value.ToString();
            }
            catch (System.Exception ex)
            {
                this.Log().Warn("Unable to read the value attribute for ASTHI GainMPOCenterFrequenciesKey. " + ex.ToString());
            }
            // Each setting has its own try block, so one missing entry does not stop the others
            // from being read.
            try
            {
                var newAttribute = componentConfiguration.Element(XML_TagName_ASTHI).Element(XML_TagName_IGMaxCenterFrequenciesKey).Attribute(XML_AttributeName_Value);
                this.aSTHIIGMaxCenterFrequenciesKey = newAttribute.Value.ToString();
            }
            catch (System.Exception ex)
            {
                this.Log().Warn("Unable to read the value attribute for ASTHI IGMaxCenterFrequenciesKey. " + ex.ToString());
            }
            try
            {
                var newAttribute = componentConfiguration.Element(XML_TagName_ASTHI).Element(XML_TagName_IGMaxCrossoverFrequenciesKey).Attribute(XML_AttributeName_Value);
                this.aSTHIIGMaxCrossoverFrequenciesKey = newAttribute.Value.ToString();
            }
            catch (System.Exception ex)
            {
                this.Log().Warn("Unable to read the value attribute for ASTHI IGMaxCrossoverFrequenciesKey. " + ex.ToString());
            }
            try
            {
                // Unlike the three keys above, P1 is read from ProgramNames rather than from
                // ASTHI.
                var newAttribute = componentConfiguration.Element(XML_TagName_ProgramNames).Element(XML_TagName_P1).Attribute(XML_AttributeName_Value);
                this.programStringP1 = newAttribute.Value.ToString();
            }
            catch (System.Exception ex)
            {
                this.Log().Warn("Unable to read the value attribute for ProgramNames P1. " + ex.ToString());
            }
        }
    }
}
