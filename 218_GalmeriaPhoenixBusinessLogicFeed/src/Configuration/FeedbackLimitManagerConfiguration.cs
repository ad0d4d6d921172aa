using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager.Configuration
{
    /// <summary>
    /// Exported as a singleton, so the configuration is loaded once, in the constructor, for all
    /// users.
    /// </summary>
    [Export(typeof(IFeedbackLimitManagerConfiguration), IsSingleton = true)]
    internal class FeedbackLimitManagerConfiguration : IFeedbackLimitManagerConfiguration, ILoggable
    {
        private const string ConfigurationFileName = "FeedbackLimitManager";

        private readonly IQueryComponentConfiguration componentConfiguration;
        public ILogging? Logging { get; private set; }

        [ImportingConstructor]
        public FeedbackLimitManagerConfiguration(
            IQueryComponentConfiguration componentConfiguration,
            [Instance(IsOptional = true)] ILogging<FeedbackLimitManagerConfiguration>? logging = null)
        {
            this.componentConfiguration = componentConfiguration;
            Logging = logging;

            // Loading here means a missing or invalid configuration fails construction rather than
            // later use.
            LoadConfiguration();
        }

        /// <summary>
        /// Locator to the vector setting from where the gain limit for measurement is read
        /// Note! Clinic product only parameter
        /// </summary>
        public string LimitSourceLocator { get; private set; }

        /// <summary>
        /// Locator to the vector setting from where the gain limit for measurement is read per side.
        /// </summary>
        public Sideable<TrimmerLocator> SidesLimitSourceLocator { get; private set; }

        /// <summary>
        /// Locator to the double setting from where HI device applications user can do AP FT run
        /// This is clinic product configured.
        /// </summary>
        public string LimitActionHiLocator { get; private set; }

        /// <summary>
        /// Locator to the double setting from where programming can do AP FT run
        /// This is clinic product configured.
        /// </summary>
        public string LimitActionProgramLocator { get; private set; }

        /// <summary>
        /// Locator to the vector setting to where the gain limit will be saved from measurement.
        /// Note! Clinic product only parameter
        /// </summary>
        public string GainLimitProdRegLocator { get; private set; }

        /// <summary>
        /// Gets or sets behavior where the trimmed setting is considered as original limit when user press the LimitReduce.
        /// In this case where the trimmed setting is considered as limit user wants to reduce or when
        /// user wants to remove limit.
        /// </summary>
        public bool TreatTrimmedAsOriginalForReduce { get; private set; }

        /// <summary>
        /// Gets or sets behavior where the trimmed setting is considered as original limit when user press the LimitDiscard.
        /// In this case where the trimmed setting is considered as limit user wants to discard.
        /// </summary>
        public bool TreatTrimmedAsOriginalForDiscard { get; private set; }

        /// <summary>
        /// Gets or sets flag to disable program trimming
        /// </summary>
        public bool DisableTrim { get; private set; }

        /// <summary>
        /// Gets or sets flag to disable discarding of the measurement
        /// </summary>
        public bool DisableDiscardMeasurement { get; private set; }

        /// <summary>
        /// Load product packages configuration (see: FeedbackLimitManagerConfiguration.xml)
        /// </summary>
        private void LoadConfiguration()
        {
            // Stays null when the component configuration lookup throws, which selects the
            // embedded fallback below.
            XElement? root = null;

            try
            {
                // this will throw if the component configuration is not available
                root = componentConfiguration.GetConfigurationDocument(ConfigurationFileName, ConfigurationFileName);
            }
            catch (Exception)
            {
                // The exception is swallowed on purpose; only the embedded resource failure is
                // fatal.
                this.Log().Warn("Unable to load component configuration -> try to load embedded configuration");
            }

            if (root == null)
            {
                try
                {
                    // failed to load component configuration -> use the embedded configuration file
                    string resourceName = GetType()
                                          .Assembly.GetManifestResourceNames()
                                          .FirstOrDefault(name => name.Contains(ConfigurationFileName))!;

                    using (Stream rootElementStream = GetType().Assembly.GetManifestResourceStream(resourceName)!)
                    {
                        root = XElement.Load(rootElementStream);
                    }
                }
                catch (Exception ex)
                {
                    this.Log().Warn("Unable to load embedded configuration. " + ex.ToString());
                    throw;
                }
            }

            // Must run before the side loop, which formats LimitSourceLocator set by this parse.
            ParseXmlConfiguration(root);

            // Parse side configurations
            SidesLimitSourceLocator = new();
            // Builds one parsed locator per ear by putting the side in {0} and the AP_FT program
            // slot in {1} of the source locator.
            foreach (StrictSide side in new[] { StrictSide.Left, StrictSide.Right })
            {
                SidesLimitSourceLocator.Assign(
                    side,
                    Locator<ProgramSlot, TrimmerLocator>.Parse(
                        string.Format(System.Globalization.CultureInfo.InvariantCulture, LimitSourceLocator, side, ProgramSlot.AP_FT)));
            }
        }

        /// <summary>
        /// Parse xml configuration and set module configuration
        /// </summary>
        /// <param name="xmlRoot">Root configuration xml element</param>
        private void ParseXmlConfiguration(XElement xmlRoot)
        {
            // The root tag must equal the class name, FeedbackLimitManagerConfiguration, so a file
            // for another component is rejected.
            if (xmlRoot.Name != GetType().Name)
            {
                throw new ArgumentException(string.Format("Invalid configuration root tag name '{0}'", xmlRoot.Name.ToString()), nameof(xmlRoot));
            }

            // TrimmerLocators is required; if absent the null-forgiving access throws a
            // NullReferenceException.
            XElement trimmerLocators = xmlRoot.Element("TrimmerLocators") !;
            // Descendants walks all nested levels, not only direct children; each element needs a
            // locator attribute or the access throws.
            foreach (XElement locator in trimmerLocators.Descendants())
            {
                XAttribute locatorAttribute = locator.Attribute("locator") !;

                switch (locator.Name.ToString())
                {
                    case "LimitSource":
                        // When a tag repeats, the last occurrence wins.
                        LimitSourceLocator = locatorAttribute.Value;
                        break;
                    case "LimitActionHi":
                        LimitActionHiLocator = locatorAttribute.Value;
                        break;
                    case "LimitActionProgram":
                        LimitActionProgramLocator = locatorAttribute.Value;
                        break;
                    default:
                        // Unknown tags are logged and skipped so newer files still load.
                        this.Log().Warn("Unknown tag '{0}' under '{1}' in configuration -> ignore it.", locator.Name.ToString(), trimmerLocators.Name.ToString());

                        break;
                }
            }

            // ProdRegsLocators is required in the same way; GainLimit fills the format string used
            // per side by the write accessor.
            XElement prodRegLocators = xmlRoot.Element("ProdRegsLocators")!;
            foreach (XElement locator in prodRegLocators.Descendants())
            {
                XAttribute locatorAttribute = locator.Attribute("locator") !;
                if (locator.Name.ToString() == "GainLimit")
                {
                    GainLimitProdRegLocator = locatorAttribute.Value;
                }
                else
                {
                    this.Log().Warn("Unknown tag '{0}' under '{1}' in configuration -> ignore it.", locator.Name.ToString(), prodRegLocators.Name.ToString());
                }
            }

            // Misc is optional; all flags then stay false.
            XElement? miscElement = xmlRoot.Element("Misc");
            if (miscElement != null)
            {
                // Flags are presence switches: the element's content is ignored, so a tag holding
                // false still turns the flag on.
                if (miscElement.Element("TreatTrimmedAsOriginalForDiscard") != null)
                {
                    TreatTrimmedAsOriginalForDiscard = true;
                }

                if (miscElement.Element("TreatTrimmedAsOriginalForReduce") != null)
                {
                    TreatTrimmedAsOriginalForReduce = true;
                }

                if (miscElement.Element("DisableTrim") != null)
                {
                    DisableTrim = true;
                }

                if (miscElement.Element("DisableDiscardMeasurement") != null)
                {
                    DisableDiscardMeasurement = true;
                }
            }
        }
    }
}
