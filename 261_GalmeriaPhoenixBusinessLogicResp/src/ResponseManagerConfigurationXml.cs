/*
 * Loads response-manager settings from an XML tree by walking its elements against a static,
 * ordered rule table (topLevelElements). The table says which element names must appear, how
 * often, and which parser or fallback handles each. The constructor runs one pass with no
 * instrument, which fills the instrument-independent data read by the parameterless and
 * per-response-type queries. Instrument-specific curve lists come from later passes over the same
 * XML for a given instrument, where match attributes filter elements. Their results are cached per
 * product model in a small cache that evicts the least-hit entry, while octave constants come from
 * the constants model rather than the XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;
using Galmeria.Phoenix;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Galmeria.Phoenix.BusinessLogic.ResponseManager
{
    ///Using XML
    [Export(typeof(ResponseManagerConfigurationXml), IsSingleton = false)]
    internal partial class ResponseManagerConfigurationXml : IResponseManagerConfiguration, ILoggable
    {
        #region Subtypes

        /// <summary>
        /// Delegate form for obtaining an instance from a
        /// ResponseManagerConfigurationXmlParameters; the instance parses its XML during
        /// construction.
        /// </summary>
        [ImportingFactory]
        public delegate ResponseManagerConfigurationXml Factory(ResponseManagerConfigurationXmlParameters parameters);

        private class PredefLevels
        {
            /// <summary>
            /// Maps (curve type, response meta type, stimulus type or null, response type or null)
            /// to (level, description text); GetPredefinedLevel tries keys with null slots after
            /// the exact key.
            /// </summary>
            public Dictionary<Tuple<CurveType, ResponseMetaType, StimuliType?, ResponseType?>, Tuple<Double, String>> Levels { get; set; }
        }

        private class SupportedResponseCurveConfig
        {
            /// <summary>
            /// Regular expression matched case-insensitively and without anchors against a program
            /// template name in GetSupportedResponseCurves; ResponseTypeNode elements whose parent
            /// has the same pattern text are merged into one item.
            /// </summary>
            public String ProgramTemplatePattern { get; set; }
            public List<ResponseTypeNode> ResponseTypeNodes { get; set; }
        }

        private class ResponseTypeDependencies
        {
            /// <summary>
            /// Unit, meta type and simulation environment for the listed response types; a slot is
            /// null when its attribute was missing or did not parse.
            /// </summary>
            public Tuple<AcousticalUnit?, ResponseMetaType?, SimulationEnvironmentType?> Dependencies { get; set; }
            public List<ResponseType> ResponseTypes { get; set; }
        }

        private class XmlElementParserCommonArgs
        {
            /// <summary>
            /// Shared by every rule during one pass; ParseConfiguration creates a fresh instance
            /// with a new fallback object each time.
            /// </summary>
            public ILogging Logger { get; set; }
            public ResponseManagerConfigurationFallback Fallback { get; set; }
        }

        /// <summary>
        /// One rule of the expected XML layout: an element name, its allowed occurrence count, and
        /// either child rules (group) or exactly one leaf parser, independent or dependent, with an
        /// optional fallback of the same kind. ParseElements walks XML siblings against a list of
        /// these rules in order.
        /// </summary>
        private class XmlElementParsing
        {
            public delegate void ActionParseIndependent(XElement elem, ConfigurationDataIndependent config, XmlElementParserCommonArgs commonArgs);
            public delegate void ActionParseDependent(XElement elem, ConfigurationDataDependent config, XmlElementParserCommonArgs commonArgs);
            public delegate void ActionFallbackIndependent(ConfigurationDataIndependent config, ResponseManagerConfigurationFallback fallback);
            public delegate void ActionFallbackDependent(ConfigurationDataDependent config, ResponseManagerConfigurationFallback fallback);

            public XName ElementName { get; }
            public int MinOccurrence { get; }
            public int MaxOccurrence { get; }

            /// <summary>
            /// Empty for leaf rules; a non-empty list marks a group, whose element is handled by
            /// recursing into its children.
            /// </summary>
            public IReadOnlyCollection<XmlElementParsing> Childs { get; }
            /// <summary>
            /// True only for rules built with an ActionParseDependent; group rules count as
            /// independent.
            /// </summary>
            public Boolean IsInstrumentDependent
            {
                get
                {
                    if (ParseDependent != null)
                    {
                        return true;
                    }
                    return false;
                }
            }
            /// <summary>
            /// Only the fallback of the rule's own kind is checked; the constructors never set both
            /// kinds.
            /// </summary>
            public Boolean HasFallback
            {
                get
                {
                    if (this.IsInstrumentDependent)
                    {
                        return FallbackDependent != null;
                    }
                    return FallbackIndependent != null;
                }
            }

            public ActionParseIndependent ParseIndependent { get; }
            public ActionParseDependent ParseDependent { get; }
            public ActionFallbackIndependent FallbackIndependent { get; }
            public ActionFallbackDependent FallbackDependent { get; }

            /// <summary>
            /// Leaf rule for data parsed once without an instrument; minOcc and maxOcc default to
            /// exactly one occurrence.
            /// </summary>
            public XmlElementParsing(XName elementName, ActionParseIndependent parseIndependent, int minOcc = 1, int maxOcc = 1, ActionFallbackIndependent fallbackIndependent = null)
            {
                this.ElementName = elementName;
                this.MinOccurrence = minOcc;
                this.MaxOccurrence = maxOcc;
                this.ParseIndependent = parseIndependent;
                this.ParseDependent = null;
                this.Childs = Array.Empty<XmlElementParsing>();
                this.FallbackIndependent = fallbackIndependent;
                this.FallbackDependent = null;
            }
            /// <summary>
            /// Leaf rule for per-instrument data; such elements are parsed only in instrument
            /// passes and may be filtered by their match attribute.
            /// </summary>
            public XmlElementParsing(XName elementName, ActionParseDependent parseDependent, int minOcc = 1, int maxOcc = 1, ActionFallbackDependent fallbackDependent = null)
            {
                this.ElementName = elementName;
                this.MinOccurrence = minOcc;
                this.MaxOccurrence = maxOcc;
                this.ParseIndependent = null;
                this.ParseDependent = parseDependent;
                this.Childs = Array.Empty<XmlElementParsing>();
                this.FallbackDependent = fallbackDependent;
                this.FallbackIndependent = null;
            }
            /// <summary>
            /// Group rule: it carries no parser and no fallback, so a group element missing below
            /// its minimum always ends in an ArgumentException.
            /// </summary>
            public XmlElementParsing(XName elementName, IReadOnlyCollection<XmlElementParsing> childs, int minOcc = 1, int maxOcc = 1)
            {
                this.ElementName = elementName;
                this.MinOccurrence = minOcc;
                this.MaxOccurrence = maxOcc;
                this.ParseIndependent = null;
                this.ParseDependent = null;
                this.Childs = childs;
                this.FallbackIndependent = null;
                this.FallbackDependent = null;
            }
        }

        /// <summary>
        /// Filled by the constructor's instrument-less pass and only read afterwards, since
        /// instrument passes skip independent elements.
        /// </summary>
        private class ConfigurationDataIndependent
        {
            public List<Double> FreqsDefault { get; set; }
            public Dictionary<StimuliType, String> StimulusToConfigKey { get; private set; } = new Dictionary<StimuliType, String>();
            public PredefLevels[] PredefLevels { get; set; }
            public List<ResponseTypeDependencies> ResponseTypesWithDependencies { get; set; }
            public List<ResponseTypeNode> SupportedResponseCurves { get; set; } = new List<ResponseTypeNode>();
        }

        /// <summary>
        /// Per-instrument data; a new instance is filled by ParseConfiguration on each cache miss.
        /// </summary>
        private class ConfigurationDataDependent
        {
            public List<SupportedResponseCurveConfig> SupportedResponseCurves { get; private set; } = new List<SupportedResponseCurveConfig>();
        }

        private class ConfigurationDataCacheItem
        {
            public ConfigurationDataDependent Configuration { get; set; }
            /// <summary>
            /// Hits since insertion, starting at 0; the lowest count decides eviction.
            /// </summary>
            public Int32 AccessCount { get; set; }
        }

        /// <summary>
        /// Bounded cache keyed by the instrument's product model string. Lookup and insertion run
        /// under a lock on the dictionary, but parsing runs outside it, so two threads missing the
        /// same key can both parse; the first to insert keeps its entry and each caller returns its
        /// own result.
        /// </summary>
        private class ConfigurationDataDependentCache
        {
            /// <summary>
            /// Once the cache holds this many entries, adding a new one first evicts one.
            /// </summary>
            private const Int32 MaxDependentConfigurationDataCacheSize = 10;

            /// <summary>
            /// The owning class's ParseConfiguration, called with the instrument and an empty
            /// ConfigurationDataDependent to fill.
            /// </summary>
            private readonly Action<HipcConfiguration, ConfigurationDataDependent> actParseConfiguration;
            private readonly ILogging logger;
            private readonly Dictionary<String, ConfigurationDataCacheItem> configDataDependent = new Dictionary<String, ConfigurationDataCacheItem>(MaxDependentConfigurationDataCacheSize);

            public ConfigurationDataDependentCache(Action<HipcConfiguration, ConfigurationDataDependent> parseConfiguration, ILogging logger)
            {
                this.actParseConfiguration = parseConfiguration;
                this.logger = logger;
            }

            /// <summary>
            /// Returns the cached data for the instrument's product model or parses it anew;
            /// instruments sharing a product model share one entry.
            /// </summary>
            public ConfigurationDataDependent Get(HipcConfiguration instrument)
            {
                var instrumentKey = instrument.ProductModel();
                ConfigurationDataDependent configData = null;

                // try to get from the cache first
                lock (configDataDependent)
                {
                    if (configDataDependent.ContainsKey(instrumentKey))
                    {
                        var cacheItem = configDataDependent[instrumentKey];
                        cacheItem.AccessCount += 1;
                        configData = cacheItem.Configuration;
                        logger?.Debug(FormattableString.Invariant($"Dependent configuration data for instrument {instrumentKey} in cache, hash: {configData.GetHashCode()}"));
                    }
                }

                // if not found -> create new one and parse
                if (configData == null)
                {
                    logger?.Debug(FormattableString.Invariant($"Dependent configuration data for instrument {instrumentKey} NOT in cash -> start parsing"));
                    configData = new ConfigurationDataDependent();

                    // Runs without the lock held, so a slow parse does not block cache hits for
                    // other instruments; any exception from the parse propagates to the caller and
                    // nothing is cached.
                    actParseConfiguration(instrument, configData);
                    logger?.Debug(FormattableString.Invariant($"Dependent configuration data for instrument {instrumentKey} NOT in cash -> parsing done, hash: {configData.GetHashCode()}"));
                }
                else
                {
                    logger?.Debug(FormattableString.Invariant($"Dependent configuration data for instrument {instrumentKey} in cache, hash: {configData.GetHashCode()}"));
                }

                // finally add to the cache if not exists
                lock (configDataDependent)
                {
                    if (configDataDependent.ContainsKey(instrumentKey) == false)
                    {
                        // Evicts the entry with the lowest AccessCount; with the strict
                        // comparison, ties go to the first one enumerated. Example: counts {A:4,
                        // B:0, C:0} remove B if B is enumerated before C. New entries start at 0,
                        // so one that has not been hit again is the likeliest next victim.
                        if (configDataDependent.Count == MaxDependentConfigurationDataCacheSize)
                        {
                            Int32 maxAccessCount = Int32.MaxValue;
                            String keyToRemove = "";
                            configDataDependent.ForEach(item =>
                            {
                                if (item.Value.AccessCount < maxAccessCount)
                                {
                                    maxAccessCount = item.Value.AccessCount;
                                    keyToRemove = item.Key;
                                }
                            });
                            configDataDependent.Remove(keyToRemove);
                        }
                        // Stored with count 0 although this call used it; only later hits raise
                        // the count.
                        configDataDependent.Add(instrumentKey, new ConfigurationDataCacheItem() { Configuration = configData, AccessCount = 0 });
                    }
                }
                return configData;
            }
        }

        #endregion

        /// <summary>
        /// Optional; when absent, Logging returns null.
        /// </summary>
        private readonly Lazy<ILogging<ResponseManagerConfigurationXml>> logging;
        private readonly ConfigurationDataIndependent configDataIndependent = new ConfigurationDataIndependent();

        private readonly IQueryConstantsModel constantsModel;
        private readonly IQueryVariabilityModel variabilityModel;
        private readonly ResponseManagerConfigurationXmlParameters parameters;
        private readonly MatchParser matchParser;

        private ConfigurationDataDependentCache configDataDependentCache;

        [ImportingConstructor]
        public ResponseManagerConfigurationXml(
            ResponseManagerConfigurationXmlParameters parameters,
            IQueryConstantsModel constantsModel,
            IQueryVariabilityModel variabilityModel,
            [Instance(IsOptional = true)] Lazy<ILogging<ResponseManagerConfigurationXml>> logging = null)
        {
            this.logging = logging;
            this.parameters = parameters;
            this.constantsModel = constantsModel;
            this.variabilityModel = variabilityModel;

            // Registers the property getters the match parser can call, keyed by the names FVM and
            // HIPC; the FVM getter reads the variability model.
            var mapPropertyGetters = new Dictionary<string, MatchParser.GetPropertyValue>()
            {
                { "FVM", GetMatchPropertyVariability },
                { "HIPC", GetMatchPropertyFromInstrument }
            };
            this.matchParser = new MatchParser(mapPropertyGetters);

            // initialize the cache class that is used to bufer dependent configuration data for use in later calls to this class
            this.configDataDependentCache = new ConfigurationDataDependentCache(ParseConfiguration, this.Log());

            // Instrument-less pass that fills configDataIndependent; later passes skip independent
            // elements, so this is the only place they are parsed. A wrong root tag or a required
            // element missing without fallback throws ArgumentException and fails construction;
            // parameters and logging must already be assigned.
            ParseConfiguration(null, null);
        }

        /// <summary>
        /// Either the parsed DefaultFrequencies list or, when that element failed to parse or was
        /// missing, a copy of the fallback's list.
        /// </summary>
        public IReadOnlyList<Double> DefaultFrequencies { get { return configDataIndependent.FreqsDefault; } }
        public IReadOnlyList<Double> AudiologicalFrequencies { get { return AudiologicalConstants.AudFrequencies; } }
#warning PH_NOTES : This risk has been assessed we can ignore the following check: SCP_NoMagicNumbers - this is only used for converting the configuration into an object.

        /// <summary>
        /// Expected root children in this order: SimulationFrequencies holding DefaultFrequencies,
        /// PredefSimulationLevel, ResponseTypeDependencies, and SupportedResponseCurves holding
        /// WithoutInstrument then WithInstrument, each with ResponseTypeNode elements. Every rule
        /// requires at least one occurrence and only DefaultFrequencies has a fallback, so any
        /// other missing element throws.
        /// </summary>
        private static readonly XmlElementParsing[] topLevelElements = new []
        {
            new XmlElementParsing(
                XName.Get("SimulationFrequencies"),
                new[] 
                {
                    new XmlElementParsing(XName.Get("DefaultFrequencies"), (elem, config, args) => { config.FreqsDefault = ParseList<Double>(elem); }, 1, 1, 
                        (config, fb) => { config.FreqsDefault = new List<double>(fb.DefaultFrequencies); }),
                },
                1,
                1),
            new XmlElementParsing(XName.Get("PredefSimulationLevel"), ParsePredefinedSimulationLevel),
            new XmlElementParsing(XName.Get("ResponseTypeDependencies"), (elem, config, args) => { config.ResponseTypesWithDependencies = ParseResponseTypeDependencies(elem); }),
            new XmlElementParsing(
                XName.Get("SupportedResponseCurves"),
                new[] {
                    new XmlElementParsing(XName.Get("WithoutInstrument"), new[] {
                        new XmlElementParsing(XName.Get("ResponseTypeNode"), ParseIndependentSupportedCurves)
                    }),
                    new XmlElementParsing(XName.Get("WithInstrument"), new[] {
                        new XmlElementParsing(XName.Get("ResponseTypeNode"), ParseDependentSupportedCurves)
                    })
                },
                1,
                1
                ),
        };

        /// <summary>
        /// Entry point for both passes: (null, null) fills the independent data, (instrument,
        /// target) fills target from elements matching that instrument. Each call walks the whole
        /// XML from the root with a fresh fallback object.
        /// </summary>
        private void ParseConfiguration(HipcConfiguration instrument, ConfigurationDataDependent dependentConfigData)
        {
            var fallback = new ResponseManagerConfigurationFallback();
            // Checked on every pass, so a wrong root fails the constructor before any instrument
            // pass.
            if (parameters.RootElement.Name != XName.Get("ResponseManagerConfiguration"))
            {
                var msg = FormattableString.Invariant($"Invalid root tag '{parameters.RootElement.Name}' must be '{"ResponseManagerConfiguration"}'");
                this.Log().Error(msg);
                throw new ArgumentException(msg);
            }

            var commonArgs = new XmlElementParserCommonArgs() { Logger = this.Log(), Fallback = fallback };

            ParseElements(topLevelElements, parameters.RootElement.Elements(), instrument, dependentConfigData, commonArgs);
        }

        /// <summary>
        /// Works like a simple sequence grammar: consecutive siblings with the current rule's name
        /// go to that rule. The first different name moves to the next rule if enough occurrences
        /// were seen; otherwise it applies the rule's fallback or throws. Rules still pending after
        /// the last element are settled by the loop at the end, and a group rule recurses with its
        /// child rules and the matched element's children.
        /// </summary>
        private void ParseElements(IReadOnlyCollection<XmlElementParsing> xmlParsing, IEnumerable<XElement> elements, HipcConfiguration instrument, ConfigurationDataDependent dependentConfigData, XmlElementParserCommonArgs commonArgs)
        {
            var productModel = instrument.ProductModel();

            // In an instrument pass the independent data is already final, so no fallback is
            // applied there.
            Func<XmlElementParsing, Boolean> fcnUseIndependentFallback = locParsing =>
            {
                if (instrument != null)
                {
                    this.Log().Debug(FormattableString.Invariant($"Skip use fallback for independent element {locParsing.ElementName} for instrument {productModel}"));
                    return true; // independnt element use dependent fallback
                }
                locParsing.FallbackIndependent?.Invoke(this.configDataIndependent, commonArgs.Fallback);
                return true;
            };

            // Returns true even when skipped or failed, so the element always counts toward the
            // occurrence limits and both passes step through the rules alike. A parse exception
            // applies the fallback when one exists; otherwise the element is dropped after
            // logging.
            Func<XElement, XmlElementParsing, Boolean> fcnUseIndependentParsing = (element, locParsing) =>
            {
                if (instrument != null)
                {
                    this.Log().Debug(FormattableString.Invariant($"Skip independent element {element.Name} for instrument {productModel}"));
                    return true; // independnt element use dependent parsing -> do nothing
                }

                // try parse
                this.Log().Debug(FormattableString.Invariant($"Start parse independent element {element.Name}"));
                try
                {
                    locParsing.ParseIndependent(element, this.configDataIndependent, commonArgs);
                }
                catch (Exception e)
                {
                    // on error try fallback
                    if (locParsing.FallbackIndependent != null)
                    {
                        this.Log().Error(FormattableString.Invariant($"Error by parsing element {element.Name}, error = '{e.Message}' -> use fallback!"));
                        fcnUseIndependentFallback(locParsing);
                    }
                    else
                    {
                        this.Log().Error(FormattableString.Invariant($"Error by parsing element {element.Name}, error = '{e.Message}' ignore it!"));
                    }
                }
                this.Log().Debug(FormattableString.Invariant($"End parse independent element {element.Name}"));
                return true;
            };

            // In the instrument-less pass there is no target object, so a dependent fallback is
            // skipped.
            Func<XmlElementParsing, Boolean> fcnUseDependentFallback = locParsing => 
            {
                if (instrument == null)
                {
                    this.Log().Debug(FormattableString.Invariant($"Skip use fallback of dependent element {locParsing.ElementName} for NO instrument"));
                    // fallback for no instrument, do not try to reach dependent fallback, could be a fallback only for a other instrument
                    return true; // dependnt element use dependent fallback
                }
                locParsing.FallbackDependent?.Invoke(dependentConfigData, commonArgs.Fallback);
                return true;
            };

            Func<XElement, XmlElementParsing, Boolean> fcnUseDependentParse = (element, locParsing) =>
            {
                if (instrument == null)
                {
                    this.Log().Debug(FormattableString.Invariant($"Skip dependent element {element.Name} for NO instrument"));
                    return true; // do not parse dependent config data if no instrument exists
                }
                this.Log().Debug(FormattableString.Invariant($"Start parse dependent element {element.Name} for instrument {productModel}"));


                // Elements whose match attribute rejects this instrument return false and are not
                // counted; if none of a rule's elements match, its minimum of one is missed and,
                // without a fallback, the final check throws ArgumentException.
                if (ElementMatches(element, instrument) == false)
                {
                    this.Log().Debug(FormattableString.Invariant($"Skip not matching element {element.Name} for instrument {productModel}"));
                    return false;
                }
                try
                {
                    locParsing.ParseDependent(element, dependentConfigData, commonArgs);
                }
                catch (Exception e)
                {
                    this.Log().Error(FormattableString.Invariant($"Parsing error '{e.Message}' -> use fallback!"));
                    // The fallback is tried only when a target object exists to receive it; in
                    // either branch the element still counts as parsed.
                    if (locParsing.FallbackDependent != null && dependentConfigData != null) // check for fallback exists and we are in the configuration parsing
                    {
                        this.Log().Error(FormattableString.Invariant($"Error by parsing element {element.Name}, error = '{e.Message}' -> use fallback!"));
                        fcnUseDependentFallback(locParsing);
                    }
                    else
                    {
                        this.Log().Error(FormattableString.Invariant($"Error by parsing element {element.Name}, error = '{e.Message}' -> ignore it!"));
                    }
                }
                this.Log().Debug(FormattableString.Invariant($"End parse dependent element {element.Name} for instrument {productModel}"));
                return true;
            };

            var parsingIndex = 0;
            var parsedElements = 0;
            XmlElementParsing currentParsing = null;
            // Advances to the next rule and resets the occurrence count; returns false and leaves
            // currentParsing null once the rules run out.
            Func<bool> fcNextParsing = () =>
            {
                parsedElements = 0;
                if (parsingIndex < xmlParsing.Count)
                {
                    currentParsing = xmlParsing.ElementAt(parsingIndex++);
                }
                else
                {
                    currentParsing = null;
                }
                return (currentParsing != null); // only valid if != Null
            };

            fcNextParsing();
            bool fNoRecall = true;
            // The index stays put when fNoRecall is false, so after switching rules the same
            // element is examined again against the new rule; the loop ends when elements run out
            // even if rules remain.
            for (int idx = 0; idx < elements.Count(); idx = (fNoRecall == false) ? idx : ++idx)
            {
                fNoRecall = true;
                var currentXmlElement = elements.ElementAt(idx);
                if (currentParsing != null && currentXmlElement.Name == currentParsing.ElementName)
                {
                    Boolean fParsed = true;
                    // Group elements are always counted, whatever their children contain.
                    if( (currentParsing.Childs != null) &&
                        (currentParsing.Childs.Count > 0) )
                    {
                        // call parsing of child elements
                        this.Log().Debug(FormattableString.Invariant($"Start parse element {currentXmlElement.Name}"));
                        ParseElements(currentParsing.Childs, currentXmlElement.Elements(), instrument, dependentConfigData, commonArgs);
                        this.Log().Debug(FormattableString.Invariant($"End parse element {currentXmlElement.Name}"));
                    }
                    else
                    {
                        fParsed = (currentParsing.IsInstrumentDependent == false) ? fcnUseIndependentParsing(currentXmlElement, currentParsing) : fcnUseDependentParse(currentXmlElement, currentParsing);
                    }
                    // check for multiple occurrence support
                    if (fParsed == true)
                    {
                        // MaxOccurrence only matters once a differently named element follows:
                        // with more occurrences than allowed the rule cannot be left normally and
                        // goes to its fallback or the exception.
                        ++parsedElements;
                    }
                }
                else
                {
                    // Example with rules [A, B], both 1..1, and elements <A/><B/>: <A/> matches,
                    // count 1; <B/> does not match A but 1 lies in 1..1, so the rule advances to B
                    // and <B/> is examined again and matched.
                    if (currentParsing != null && currentParsing.MinOccurrence <= parsedElements && parsedElements <= currentParsing.MaxOccurrence)
                    {
                        // not matching but minimum parsed -> go to next parsing and do not increment the index -> re-execute this xml element
                        fNoRecall = false;
                        fcNextParsing();
                        continue;
                    }
                    else if (currentParsing == null)
                    {
                        // no more parsing -> ignore
                        this.Log().Error(FormattableString.Invariant($"No more xml element expected -> ignore element {currentXmlElement.Name}!"));
                    }
                    else if (currentParsing.HasFallback)
                    {
                        // not matching, use fallback for current parsing element
                        if (currentParsing.IsInstrumentDependent)
                        {
                            // The fallback stands in for the absent element; afterwards the same
                            // XML element is tried against the next rule.
                            fcnUseDependentFallback(currentParsing);
                        }
                        else
                        {
                            fcnUseIndependentFallback(currentParsing);
                        }
                        fNoRecall = false;
                        fcNextParsing();
                        continue;
                    }
                    else
                    {
                        // error -> no fallback -> exception
                        var errorMsg = FormattableString.Invariant($"Xml element {currentParsing.ElementName.ToString()} expected but {currentXmlElement.Name} found and no fallback defined!");
                        // Reached when a differently named element arrives, the current rule's
                        // count is outside its occurrence range, and it has no fallback.
                        this.Log().Error(errorMsg);
                        throw new ArgumentException(errorMsg);
                    }
                }
            }

            // Rules still pending once the XML children are exhausted get the minimum-occurrence
            // check, fallback or exception of a missing element.
            while (currentParsing != null)
            {
                // Each remaining rule passes when its minimum is already met, such as a rule with
                // minOcc 0; otherwise its fallback is applied or an ArgumentException is thrown.
                if (currentParsing.MinOccurrence <= parsedElements)
                {
                    // occurrence satisfied -> nothing to do
                }
                else if (currentParsing.HasFallback)
                {
                    if (currentParsing.IsInstrumentDependent)
                    {
                        fcnUseDependentFallback(currentParsing);
                    }
                    else
                    {
                        fcnUseIndependentFallback(currentParsing);
                    }
                }
                else
                {
                    var errorMsg = FormattableString.Invariant($"Xml element {currentParsing.ElementName.ToString()} expected but no more elements found and no fallback defined!");
                    this.Log().Error(errorMsg);
                    throw new ArgumentException(errorMsg);
                }
                fcNextParsing();
            }
        }

        /// <summary>
        /// Elements without a match attribute match every instrument; an exception from the match
        /// parser is logged and treated as no match.
        /// </summary>
        private Boolean ElementMatches(XElement element, HipcConfiguration instrument)
        {
            var matchAttr = element.Attribute(XName.Get("match"));
            if (matchAttr == null)
            {
                return true;
            }

            var match = false;
            try
            {
                match = matchParser.Evaluate(matchAttr.Value, instrument);
            }
            catch(Exception e)
            {
                this.Log().Error(FormattableString.Invariant($"Exception by using the match parser -> let not match the element. Exception message '{e.Message}'"));
            }
            return match;
        }

        #region Common

        /// <summary>
        /// Reads all direct InputLevels children and stores their levels as the single PredefLevels
        /// entry, so GetPredefinedLevel always sees one dictionary from parsed data.
        /// </summary>
        private static void ParsePredefinedSimulationLevel(XElement element, ConfigurationDataIndependent configData, XmlElementParserCommonArgs commonArgs)
        {
            Dictionary<Tuple<CurveType, ResponseMetaType, StimuliType?, ResponseType?>, Tuple<Double, String>> predefLevels
                = ParsePredefinedSimulationLevel(element.Elements("InputLevels"), "InputLevel", commonArgs);
            configData.PredefLevels = new[] { new PredefLevels() {
                Levels = predefLevels
            } };

        }

        #endregion

        #region Parsing of ConfigurationDataIndependent

        /// <summary>
        /// Called once per ResponseTypeNode under WithoutInstrument; nodes are appended in document
        /// order.
        /// </summary>
        private static void ParseIndependentSupportedCurves(XElement element, ConfigurationDataIndependent configData, XmlElementParserCommonArgs commonArgs)
        {
            configData.SupportedResponseCurves.Add(ParseResponseTypeNode(element, commonArgs));
        }

        #endregion

        /// <summary>
        /// Called for each matching ResponseTypeNode under WithInstrument; the pattern comes from
        /// the parent WithInstrument element, and nodes whose parent has the same pattern text are
        /// collected in one SupportedResponseCurveConfig in document order.
        /// </summary>
        private static void ParseDependentSupportedCurves(XElement element, ConfigurationDataDependent configData, XmlElementParserCommonArgs commonArgs)
        {
            var parent = element.Parent; // WithInstrument
            var tmpConfigItem = new SupportedResponseCurveConfig() { ProgramTemplatePattern = "", ResponseTypeNodes = new List<ResponseTypeNode>() };
            if (parent.Attribute("instrumentPattern") != null)
            {
                commonArgs.Logger.Warn(FormattableString.Invariant($"Element {element.Name}, attribute {"instrumentPattern"} not supported anymore -> ignore it!"));
            }

            var attrProgTempPattern = parent.Attribute("programTemplatePattern");
            if (attrProgTempPattern == null || string.IsNullOrEmpty(attrProgTempPattern.Value))
            {
                // The exception is caught and logged by the dependent-parse step, and the element
                // still counts as parsed.
                throw new ArgumentException(FormattableString.Invariant($"Missing or empty attribute {"programTemplatePattern"}"));
            }
            else
            {
                tmpConfigItem.ProgramTemplatePattern = attrProgTempPattern.Value;
            }

            // Reuses an existing item with identical pattern text so nodes from several
            // WithInstrument elements sharing a pattern end up together.
            var exCfgItem = configData.SupportedResponseCurves.FirstOrDefault(item => item.ProgramTemplatePattern == tmpConfigItem.ProgramTemplatePattern);
            if (exCfgItem == null)
            {
                exCfgItem = tmpConfigItem;
                configData.SupportedResponseCurves.Add(exCfgItem);
            }

            exCfgItem.ResponseTypeNodes.Add(ParseResponseTypeNode(element, commonArgs));
        }

        /// <summary>
        /// Builds a node from the element's Values attribute and its CurveTypeNode,
        /// StimulusTypeNode and ResponseTypeContextNode children, each wrapped in a one-element
        /// array. A missing child or attribute raises NullReferenceException and an unknown name
        /// ArgumentException, both treated by callers as parse errors.
        /// </summary>
        private static ResponseTypeNode ParseResponseTypeNode(XElement element, XmlElementParserCommonArgs commonArgs)
        {
            var curveTypeNode = element.Element(XName.Get("CurveTypeNode"));
            var stimuliTypeNode = element.Element(XName.Get("StimulusTypeNode"));
            var responseTypeContextNode = element.Element(XName.Get("ResponseTypeContextNode"));

            // Values split on commas and spaces with empty pieces dropped, so "A, B" and "A,B"
            // both give [A, B]; Enum.Parse here is case-sensitive.
            var resTypes = element.Attribute(XName.Get("Values")).Value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => (ResponseType)Enum.Parse(typeof(ResponseType), p)).ToArray();

            var resTypeNode = new ResponseTypeNode();
            resTypeNode.Values = resTypes;
            resTypeNode.CurveTypes = new[] 
                {
                    new CurveTypeNode()
                    {
                        Values = curveTypeNode.Attribute(XName.Get("Values")).Value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => (CurveType)Enum.Parse(typeof(CurveType), p)).ToArray()
                    }
                };
            resTypeNode.StimulusTypes = new[] 
                {
                    new StimulusTypeNode()
                    {
                        // Stimulus bounds use invariant culture, so the decimal separator is a dot
                        // regardless of the machine's culture.
                        Values = stimuliTypeNode.Attribute(XName.Get("Values")).Value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => (StimuliType)Enum.Parse(typeof(StimuliType), p)).ToArray(),
                        MinStimulus = Double.Parse(stimuliTypeNode.Attribute(XName.Get("MinStimulus")).Value, CultureInfo.InvariantCulture),
                        MaxStimulus = Double.Parse(stimuliTypeNode.Attribute(XName.Get("MaxStimulus")).Value, CultureInfo.InvariantCulture),
                    }
                };
            resTypeNode.ResponseTypeContexts = new[]
                {
                    new ResponseTypeContextNode()
                    {
                        Values = responseTypeContextNode.Attribute(XName.Get("Values")).Value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => (ResponseTypeContext)Enum.Parse(typeof(ResponseTypeContext), p)).ToArray()
                    }
                };

            return resTypeNode;
        }

        /// <summary>
        /// Parses whitespace-separated text into T, requiring a count attribute equal to the number
        /// of items. Example: count="3" with text "250 500 1000" gives [250, 500, 1000]; count="4"
        /// with the same text throws. Doubles use invariant culture; any other T is parsed as an
        /// enum name.
        /// </summary>
        private static List<T> ParseList<T>(XElement listElement)
        {
            var attrCnt = listElement.Attribute(XName.Get("count"));
            var itemCount = 0;
            if (attrCnt == null || string.IsNullOrEmpty(attrCnt.Value)
                || !Int32.TryParse(attrCnt.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out itemCount))
            {
                throw new ArgumentException("Invalid attribute '{2}'");
            }
            // Only spaces and line feeds separate items.
            var items = listElement.Value.Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (items.Count() != itemCount)
            {
                throw new ArgumentException("{1} value count is not equal to {2}");
            }

            var retList = new List<T>(itemCount);
            foreach (var i in items)
            {
                if (typeof(T) == typeof(Double))
                {
                    Double val = 0.0;
                    if (Double.TryParse(i, NumberStyles.Number, CultureInfo.InvariantCulture, out val) == false)
                    {
                        throw new ArgumentException("{1} contains invalid values");
                    }
                    retList.Add((T)(Object)val); // need typecast first because T could be value type enum and double
                }
                else
                {
                    // must be and enum
                    var enumVal = (T)Enum.Parse(typeof(T), i);
                    retList.Add(enumVal);
                }
            }
            return retList;
        }

        /// <summary>
        /// Splits a space-separated attribute into enum values; a missing attribute gives an empty
        /// list. For a Nullable enum T1 the underlying enum type is parsed, and an empty result
        /// becomes a list with one null entry.
        /// </summary>
        private static List<T1> ParseAttributeToEnumList<T1>(XElement el, string attributeName)
        {
            // Get all Enum types
            var values = el.Attribute(XName.Get(attributeName)) == null 
                ? new string[] { } 
                : el.Attribute(XName.Get(attributeName)).Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            var someTypes = new List<T1>();

            values.ForEach(str => 
            {
                var enumType = Nullable.GetUnderlyingType(typeof(T1)); // Check if we have Nullable<Enum> Type
                if (null != enumType)
                {
                    someTypes.Add((T1)Enum.Parse(enumType, str));
                }
                else
                {
                    someTypes.Add((T1)Enum.Parse(typeof(T1), str));
                }
            });

            // Only empty Enum, but we need an empty Nullable<Enum> too!
            if (null != Nullable.GetUnderlyingType(typeof(T1)) && !someTypes.Any())
            {
                someTypes.Add(default(T1));
            }
            return someTypes;
        }

        /// <summary>
        /// One entry per Dependency child in document order. The three attributes go through
        /// Enum.TryParse, so a missing or unknown value becomes a null slot instead of an error.
        /// </summary>
        private static List<ResponseTypeDependencies> ParseResponseTypeDependencies(XElement resTypeDepElem)
        {
            var retList = new List<ResponseTypeDependencies>();
            foreach (var depElem in resTypeDepElem.Elements(XName.Get("Dependency")))
            {
                var unit = depElem.Attribute(XName.Get("unit"))?.Value;
                var metaType = depElem.Attribute(XName.Get("metaType"))?.Value;
                var simEnvType = depElem.Attribute(XName.Get("simulationEnvironmentType"))?.Value;

                var resTypeDep = new ResponseTypeDependencies()
                {
                    Dependencies = Tuple.Create(
                                        Enum.TryParse(unit, out AcousticalUnit tmpAcousUnit) ? (AcousticalUnit?)tmpAcousUnit : null, 
                                        Enum.TryParse(metaType, out ResponseMetaType tempResMetaType) ? (ResponseMetaType?)tempResMetaType : null, 
                                        Enum.TryParse(simEnvType, out SimulationEnvironmentType tmpSimEnvType) ? (SimulationEnvironmentType?)tmpSimEnvType : null)
                };

                // Each ResponseType child replaces the previous list, so only the last one is
                // kept; without any, ResponseTypes stays null.
                foreach (var resTypeElem in depElem.Elements(XName.Get("ResponseType")))
                {
                    resTypeDep.ResponseTypes = ParseAttributeToEnumList<ResponseType>(resTypeElem, "Values");
                }
                retList.Add(resTypeDep);
            }
            return retList;
        }

        /// <summary>
        /// Adds one entry per childTag element inside each group: ResponseMetaType and ResponseType
        /// come from the group, CurveType, StimuliType, Description and the numeric text from the
        /// child. Example: a group with ResponseMetaType=M and no ResponseType, holding a child
        /// with CurveType=C, no StimuliType and text 65, gives key (C, M, null, null) mapped to
        /// (65, its description).
        /// </summary>
        private static Dictionary<Tuple<CurveType, ResponseMetaType, StimuliType?, ResponseType?>, Tuple<Double, String>> ParsePredefinedSimulationLevel(
                                                                                                                    IEnumerable<XElement> xElements, 
                                                                                                                    String childTag, 
                                                                                                                    XmlElementParserCommonArgs commonArgs)
        {
            var childTochek = childTag;
            // Get all simulation input levels
            var simInpLevels = new Dictionary<Tuple<CurveType, ResponseMetaType, StimuliType?, ResponseType?>, Tuple<Double, String>>();

            try
            {
                foreach (var responseTypeGroup in xElements)
                {
                    foreach (var elem in responseTypeGroup.Elements(XName.Get(childTochek)))
                    {
                        StimuliType? stimType = null;
                        ResponseType? resType = null;
                        // Bad StimuliType or ResponseType names are only logged; a failed or
                        // absent value stays null and the entry is still added with that null
                        // slot.
                        try
                        {
                            var stimTypeAttr = elem.Attribute(XName.Get("StimuliType"));
                            var resTypeAttr = responseTypeGroup.Attribute(XName.Get("ResponseType"));
                            if (stimTypeAttr != null)
                            {
                                stimType = ((StimuliType)Enum.Parse(typeof(StimuliType), stimTypeAttr.Value));
                            }
                            if (resTypeAttr != null)
                            {
                                resType = ((ResponseType)Enum.Parse(typeof(ResponseType), resTypeAttr.Value));
                            }
                        }
                        catch (Exception e)
                        {
                            commonArgs.Logger.Error(e.Message + childTochek + "StimuliTypeResponseType");
                        }

                        // A missing Description or CurveType attribute throws
                        // NullReferenceException and non-numeric text FormatException; neither is
                        // an ArgumentException, so they leave this method and the caller logs
                        // them, leaving PredefLevels unassigned.
                        var description = elem.Attribute(XName.Get("Description")).Value;
                        var curveType = ((CurveType)Enum.Parse(typeof(CurveType), elem.Attribute(XName.Get("CurveType")).Value));
                        var responseMetaType = ((ResponseMetaType)Enum.Parse(typeof(ResponseMetaType), responseTypeGroup.Attribute(XName.Get("ResponseMetaType")).Value));
                        var value = Double.Parse(elem.Value, CultureInfo.InvariantCulture);

                        // Add throws ArgumentException for a repeated key; that, like any
                        // Enum.Parse failure here, ends all remaining loops through the outer
                        // catch, which keeps the entries added so far.
                        simInpLevels.Add(Tuple.Create(curveType, responseMetaType, stimType, resType), Tuple.Create(value, description));
                    }
                }
            }
            catch (ArgumentException ex)
            {
                commonArgs.Logger.Warn(ex.Message + " -> Empty simInpLevels!");
            }

            return simInpLevels;
        }

        /// <summary>
        /// Get value of variability property.
        /// </summary>
        private String GetMatchPropertyVariability(String group, String name, Object customArgument)
        {
            // Asks the variability model for the variant named group.name, e.g. group "A" and name
            // "B" give "A.B"; customArgument must be a HipcConfiguration, since any other object
            // becomes null through the as-cast.
            var instrument = customArgument as HipcConfiguration;
            return this.variabilityModel.GetVariant(instrument.ToHearingDeviceConfiguration(), FormattableString.Invariant($"{group}.{name}"));
        }

        #region IResponseManagerConfiguration

        public double[] Get3rdOctaveCenterFreq(HipcConfiguration instrumentKey)
        {
            // The octave constants are looked up per instrument in the constants model, not in the
            // XML.
            return constantsModel.GetConstant<double[]>("ASTHI.OneThirdOctaveCenterFreq", instrumentKey.ToHearingDeviceConfiguration());
        }

        public double Get24thOctaveCorrectionFactor(HipcConfiguration instrumentKey)
        {
            return constantsModel.GetConstant<double>("ASTHI.BW24Factor", instrumentKey.ToHearingDeviceConfiguration());
        }

        public double Get3rdOctaveUpperFreqFactor(HipcConfiguration instrumentKey)
        {
            return constantsModel.GetConstant<double>("ASTHI.OneThirdOctaveUpperFreqFactor", instrumentKey.ToHearingDeviceConfiguration());
        }

        /// <summary>
        /// Retrieves list of all supported curves.
        /// </summary>
        /// <returns>Instance of <see cref="SupportedResponseCurves"/> class that wraps list of curves.</returns>
        public SupportedResponseCurves GetSupportedResponseCurves()
        {
            // A new array is returned each time, so callers cannot add to or remove from the
            // stored list.
            return new SupportedResponseCurves { Responses = configDataIndependent.SupportedResponseCurves.ToArray() };
        }

        /// <summary>
        /// Retrieves list of all supported curves for a specific instrument.
        /// </summary>
        /// <param name="instrument">A specifik  hearing instrument model</param>
        /// <returns>List of supported curves for the specific instrument</returns>
        public SupportedResponseCurves GetSupportedResponseCurves(HipcConfiguration instrument, String programTemplate)
        {
            // Fetches or builds the instrument's curve configs; on a cache miss any exception from
            // the instrument pass, such as a required element missing, propagates from here.
            var dependentConfigData = configDataDependentCache.Get(instrument);

            // Takes the first config, in XML order, whose pattern matches anywhere in the template
            // name, ignoring case; a null template is matched as an empty string, which ".*"
            // matches but "abc" does not. No match gives an empty array.
            var resps = dependentConfigData.SupportedResponseCurves.Find(item => Regex.Match(programTemplate ?? "", item.ProgramTemplatePattern, RegexOptions.IgnoreCase).Success);
            if (resps != null)
            {
                return new SupportedResponseCurves { Responses = resps.ResponseTypeNodes.ToArray() };
            }
            else
            {
                return new SupportedResponseCurves { Responses = Array.Empty<ResponseTypeNode>() };
            }
        }

        /// <summary>
        /// Returns the predefined level for the simulation environment.
        /// Returns null in cases where the ResponseType is undefined and the default should be used.
        /// </summary>
        /// <param name="cT">The curve type: 2D or 0.8D.</param>
        /// <param name="rMT">The response meta type: response in situ or real ear to simulator coupler transfer function.</param>
        /// <param name="sT">The stimuli type: aided, aided speech weighted, total, frequency.</param>
        /// <param name="rT">The response type: various response types used for input level selections.</param>
        /// <returns>The predefined level for the simulation environment.</returns>
        public double? GetPredefinedLevel(CurveType cT, ResponseMetaType rMT, StimuliType sT, ResponseType rT)
        {
            double? lvl = null;
            int count = 0;
            var st = new StimuliType?(sT);
            var rti = new ResponseType?(rT);

            // For each PredefLevels entry the lookup tries, in order, the exact key, a null
            // response type, a null stimulus type, then both null; the first hit supplies the
            // level and logs its description. Example: with only (C, M, null, null) mapped to 60,
            // every stimulus and response type with C and M yields 60.
            foreach (var predefLevel in this.configDataIndependent.PredefLevels)
            {
                if (predefLevel.Levels.ContainsKey(Tuple.Create(cT, rMT, st, rti)) == true)
                {
                    lvl = predefLevel.Levels[Tuple.Create(cT, rMT, st, rti)].Item1;
                    this.Log().Info(predefLevel.Levels[Tuple.Create(cT, rMT, st, rti)].Item2);
                    ++count;
                }
                else if (predefLevel.Levels.ContainsKey(Tuple.Create(cT, rMT, st, (ResponseType?)null)))
                {
                    lvl = predefLevel.Levels[Tuple.Create(cT, rMT, st, (ResponseType?)null)].Item1;
                    this.Log().Info(predefLevel.Levels[Tuple.Create(cT, rMT, st, (ResponseType?)null)].Item2);
                    ++count;
                }
                else if (predefLevel.Levels.ContainsKey(Tuple.Create(cT, rMT, (StimuliType?)null, rti)))
                {
                    lvl = predefLevel.Levels[Tuple.Create(cT, rMT, (StimuliType?)null, rti)].Item1;
                    this.Log().Info(predefLevel.Levels[Tuple.Create(cT, rMT, (StimuliType?)null, rti)].Item2);
                    ++count;
                }
                else if (predefLevel.Levels.ContainsKey(Tuple.Create(cT, rMT, (StimuliType?)null, (ResponseType?)null)))
                {
                    lvl = predefLevel.Levels[Tuple.Create(cT, rMT, (StimuliType?)null, (ResponseType?)null)].Item1;
                    this.Log().Info(predefLevel.Levels[Tuple.Create(cT, rMT, (StimuliType?)null, (ResponseType?)null)].Item2);
                    ++count;
                }
            }

            // count only exceeds 1 when several PredefLevels entries hit; the parser builds a
            // single entry, so parsed data gives at most 1.
            if (count > 1)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "A conflict has occurred between predefined input levels, please check the configuration!"));
            }

            // Null when no key matches at any of the four levels.
            return lvl;
        }

        public AcousticalUnit GetAcousticalUnit(ResponseType resType)
        {
            // Uses the first Dependency, in XML order, that lists resType and has a unit;
            // otherwise returns the enum's zero value.
            var selectedElements = configDataIndependent.ResponseTypesWithDependencies.Where(dep => dep.ResponseTypes.Any(res => res == resType));
            if (selectedElements.Any())
            {
                var units = selectedElements.Select(res => res.Dependencies.Item1).Where(i => i != null);
                if (units.Any())
                {
                    return units.First().Value;
                }
            }
            return default(AcousticalUnit);
        }

        public ResponseMetaType GetResponseMetaType(ResponseType resType)
        {
            // Same selection as GetAcousticalUnit on the meta type slot, but falls back to
            // ResponseMetaType.Undefined.
            var selectedElements = configDataIndependent.ResponseTypesWithDependencies.Where(dep => dep.ResponseTypes.Any(res => res == resType));
            if (selectedElements.Any())
            {
                var metatypes = selectedElements.Select(res => res.Dependencies.Item2).Where(i => i != null);
                if (metatypes.Any())
                {
                    return metatypes.First().Value;
                }
            }
            return ResponseMetaType.Undefined;
        }

        public SimulationEnvironmentType GetSimulationEnvironmentType(ResponseType resType)
        {
            // Same selection on the simulation environment slot, falling back to the enum's zero
            // value.
            var selectedElements = this.configDataIndependent.ResponseTypesWithDependencies.Where(dep => dep.ResponseTypes.Any(res => res == resType));
            if (selectedElements.Any())
            {
                var selemtypes = selectedElements.Select(res => res.Dependencies.Item3).Where(i => i != null);
                if (selemtypes.Any())
                {
                    var selemtype = selemtypes.First();
                    return selemtype.Value;
                }
            }
            return default(SimulationEnvironmentType);
        }

        #endregion

        #region ILoggable

        /// <summary>
        /// Null when no logger was injected; otherwise the Lazy creates it on first access.
        /// </summary>
        public ILogging Logging => this.logging?.Value;

        #endregion
    }
}
