/*
 * Loads the feedback measurement settings when the container builds this singleton, and answers
 * later queries from dictionaries filled at that time. The constructor stores the configuration
 * service and logger, then ParseConfiguration reads XML through ReadXmlResource. ReadXmlResource
 * tries the component configuration service first and falls back to an embedded resource whose
 * name ends in FeedbackMeasurementManager.xml. Parsing sets CanNeverAbort, maps each NoiseRating
 * to its min and max levels, and groups trimmer locator strings by id and side. The getters throw
 * when a requested rating or locator id was not configured.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager
{
    [Export(typeof(IFeedbackMeasurementManagerConfiguration), IsSingleton = true)]
    internal class FeedbackMeasurementManagerConfiguration : IFeedbackMeasurementManagerConfiguration, ILoggable
    {
        private const string CONFIGURATION_FILENAME = "FeedbackMeasurementManager";
        private IQueryComponentConfiguration componentConfiguration { get; set; }
        /// <summary>
        /// Holds only the NoiseRating elements that carried value, min and max attributes.
        /// </summary>
        private Dictionary<NoiseRating, NoiseRatingConfiguration> noiseRatingDictionary;
        /// <summary>
        /// Keyed by the locator id attribute; both side lists are created together when an id is
        /// first seen, so a side with no entries yields an empty list.
        /// </summary>
        private Dictionary<string, Sideable<List<string>>> trimmerLocators;

        private const string XML_TagName_CanNeverAbort = "CanNeverAbort";
        private const string XML_TagName_NoiseRatingConfiguration = "NoiseRatingConfiguration";
        private const string XML_TagName_NoiseRating = "NoiseRating";
        private const string XML_TagName_Configuration = "Configuration";
        private const string XML_TagName_TrimmerLocators = "TrimmerLocators";
        private const string XML_TagName_TrimmerLocator = "TrimmerLocator";

        private const string XML_AttributeName_Id = "id";
        private const string XML_AttributeName_Side = "side";
        private const string XML_AttributeName_Value = "value";
        private const string XML_AttributeName_Max = "max";
        private const string XML_AttributeName_Min = "min";
		
        [ImportingConstructor]
        public FeedbackMeasurementManagerConfiguration(IQueryComponentConfiguration componentConfiguration, [Instance(IsOptional = true)] ILogging<FeedbackMeasurementManagerConfiguration> logging = null)
        {
            this.componentConfiguration = componentConfiguration;
            Logging = logging;
            // Parsing here means any load or parse error propagates out of construction;
            // afterwards the getters only read what this call filled in.
            ParseConfiguration();
        }

        public bool CanNeverAbort { get; private set; }

        public NoiseRatingConfiguration GetNoiseRatingConfiguration(NoiseRating noiseRating)
        {
            // A rating whose XML element was skipped for a missing attribute also lands here.
            if (!noiseRatingDictionary.ContainsKey(noiseRating))
            {
                throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "NoiseRatingConfiguration does not exist for NoiseRating '{0}'. Check the configuration.", noiseRating.ToString()));
            }
            return noiseRatingDictionary[noiseRating];
        }

        public String GetSetMeasurementTrimmerLocatorString(StrictSide side)
        {
            // First() throws InvalidOperationException when the id exists but its list for the
            // requested side is empty.
            return GetTrimmerLocatorStrings("SetMeasurement", side).First();
        }

        public IEnumerable<String> GetAntiFeedbackSystemTrimmerLocatorString(StrictSide side)
        {
            return GetTrimmerLocatorStrings("AntiFeedback", side);
        }

        protected XElement ReadXmlResource()
	    {
	        XElement xml = null;
            // A failure from the configuration service is only logged; xml stays null and the
            // embedded resource is tried next.
            try {
                xml = componentConfiguration.GetConfigurationDocument(CONFIGURATION_FILENAME, CONFIGURATION_FILENAME);
            }
            catch (Exception) {
                this.Log().Warn("Unable to load component configuration -> try to load embedded configuration");
            }
	        // A null document returned by the service also triggers the fallback, not just an
	        // exception.
	        if (xml == null) {
                try {
                    // Matches by case-insensitive suffix because manifest resource names carry a
                    // namespace prefix; with no match, resourceName is null and
                    // GetManifestResourceStream throws into the catch below.
                    string resourceName = typeof(FeedbackMeasurementManagerConfiguration).Assembly.GetManifestResourceNames().FirstOrDefault(name => name.EndsWith(CONFIGURATION_FILENAME + ".xml", StringComparison.InvariantCultureIgnoreCase));
                    using (var stream = typeof(FeedbackMeasurementManagerConfiguration).Assembly.GetManifestResourceStream(resourceName)) {
                        xml = XElement.Load(stream);
                    }
                }
                catch (Exception e) {
                    this.Log().Warn("Unable to load embedded configuration. " + e.ToString());
                    // Rethrown so construction fails when neither source yields a document.
                    throw;
                }
	        }
	        return xml;
	    }
	

	    private IEnumerable<String> GetTrimmerLocatorStrings(string id, StrictSide side)
        {
            // Only the id needs checking: every known id has both side lists.
            if (!trimmerLocators.ContainsKey(id))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Configuration does not contain a TrimmerLocator with id '{0}' for side '{1}'", id, side.ToString()));
            }
            return trimmerLocators[id].Value(side);
        }

        private void ParseConfiguration()
        {
            var config = ReadXmlResource().Element(XML_TagName_Configuration);
            // The CanNeverAbort element itself must exist; only its value attribute may be absent,
            // which gives false.
            var canNeverAbortAttribute = config.Element(XML_TagName_CanNeverAbort).Attribute(XML_AttributeName_Value);

            // Convert.ToBoolean accepts "true" or "false" in any letter case; other text throws
            // FormatException.
            CanNeverAbort = canNeverAbortAttribute != null ? Convert.ToBoolean(canNeverAbortAttribute.Value, CultureInfo.InvariantCulture) : false;

            var noiseRatingConfigEnum = config.Element(XML_TagName_NoiseRatingConfiguration).Elements(XML_TagName_NoiseRating);
            // Count() enumerates the elements once to size the dictionary before the loop walks
            // them again.
            this.noiseRatingDictionary = new Dictionary<NoiseRating, NoiseRatingConfiguration>(noiseRatingConfigEnum.Count());
            foreach (var noiseRatingElement in noiseRatingConfigEnum)
            {
                var maxAttribute = noiseRatingElement.Attribute(XML_AttributeName_Max);
                var minAttribute = noiseRatingElement.Attribute(XML_AttributeName_Min);
                var valueAttribute = noiseRatingElement.Attribute(XML_AttributeName_Value);
                // Elements missing any of the three attributes are skipped silently rather than
                // rejected.
                if (null != valueAttribute && null != minAttribute && null != maxAttribute)
                {
                    // Enum.Parse throws for a name that is not a NoiseRating member, and Add
                    // throws on a repeated rating, so each rating may appear only once.
                    var noiseRatingEnum = (NoiseRating)Enum.Parse(typeof(NoiseRating), valueAttribute.Value);
                    // Invariant culture makes max="40.5" parse as 40.5 regardless of the machine's
                    // locale.
                    var maxLevel = Convert.ToDouble(maxAttribute.Value, CultureInfo.InvariantCulture);
                    var minLevel = Convert.ToDouble(minAttribute.Value, CultureInfo.InvariantCulture);
                    var configObj = new NoiseRatingConfiguration() { MaxLevel = maxLevel, MinLevel = minLevel };
                    this.noiseRatingDictionary.Add(noiseRatingEnum, configObj);
                }
            }

            // The TrimmerLocators element must be present, as with the earlier sections.
            var trimmerLocatorEnum = config.Element(XML_TagName_TrimmerLocators).Elements(XML_TagName_TrimmerLocator);
            this.trimmerLocators = new Dictionary<string, Sideable<List<string>>>();

            foreach (var trimmerLocatorElement in trimmerLocatorEnum)
            {
                var idAttribute = trimmerLocatorElement.Attribute(XML_AttributeName_Id);
                var sideAttribute = trimmerLocatorElement.Attribute(XML_AttributeName_Side);
                var valueAttribute = trimmerLocatorElement.Attribute(XML_AttributeName_Value);

                if (null != idAttribute && null != sideAttribute && null != valueAttribute)
                {
                    var side = (StrictSide)Enum.Parse(typeof(StrictSide), sideAttribute.Value);
                    Sideable<List<string>> locatorList = null;

                    // Repeated ids accumulate: two elements with id "AntiFeedback" and the same
                    // side give that side a two-item list in document order, while the other side
                    // stays empty.
                    if (this.trimmerLocators.ContainsKey(idAttribute.Value))
                    {
                        locatorList = this.trimmerLocators[idAttribute.Value];
                    }
                    else {
                        locatorList = new Sideable<List<string>>() { Left = new List<string>(), Right = new List<string>() };
                        this.trimmerLocators.Add(idAttribute.Value, locatorList);
                    }

                    // Value(side) selects the list for the parsed side, so each string goes only
                    // to its own side.
                    locatorList.Value(side).Add(valueAttribute.Value);
                }
            }

        }

        public ILogging Logging { get;  private set; }
    }
}
