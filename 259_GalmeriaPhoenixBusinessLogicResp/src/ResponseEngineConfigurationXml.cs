using Syrora.MpConfig;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    /// <summary>
    /// Class responsible for reading a response engine configuration file.
    /// </summary>
    [Export(typeof(ResponseEngineConfigurationXml), IsSingleton = false)]
    internal class ResponseEngineConfigurationXml : IResponseEngineConfiguration, ILoggable
    {
        /// <summary>
        /// Holds every instrument-independent setting. The Initialize pass fills it in place and
        /// most query methods read it, so all lookups of this instance share it.
        /// </summary>
        private readonly ConfigurationDataIndependent configDataIndependent = new ConfigurationDataIndependent();
        private readonly IQueryConstantsModel constantsModel;
        private readonly IQueryVariabilityModel variabilityModel;
        /// <summary>
        /// Supplies RootElement, the XML that every parse pass walks.
        /// </summary>
        private readonly ResponseEngineConfigurationXmlParameters parameters;
        /// <summary>
        /// Evaluates the match attribute of dependent elements. Its only registered function, FVM,
        /// resolves through GetMatchPropertyVariability.
        /// </summary>
        private readonly MatchParser matchParser;
        /// <summary>
        /// Recreated by each Initialize call. It maps a product model to its parsed dependent data
        /// and, on a miss, parses by calling back into ParseConfiguration.
        /// </summary>
        private ConfigurationDataDependentCache configDataDependentCache;

        #region Parser data structures

        /// <summary>
        /// Level table for one group. ParsePredefinedSimulationLevel builds exactly two of these,
        /// one for input levels and one for offset levels.
        /// </summary>
        class PredefLevels
        {
            /// <summary>
            /// The key is curve type, response meta type and stimulus; a null stimulus is the entry
            /// used for any stimulus that has no key of its own. The value is the level together
            /// with its Description text, which is logged when the level is used.
            /// </summary>
            public Dictionary<Tuple<CurveType, ResponseMetaType, StimuliType?>, Tuple<double, string>> Levels { get; set; }
            public bool IsOffsetLevel { get; set; }
        }

        /// <summary>
        /// Handed unchanged to every parse delegate of one ParseConfiguration call, so all elements
        /// of that pass share one logger and one fallback instance.
        /// </summary>
        class XmlElementParserCommonArgs
        {
            public ILogging Logger { get; set; }
            public ResponseEngineConfigurationFallback Fallback { get; set; }
        }

        /// <summary>
        /// One declaration in the parse table. It holds the element name expected at this position
        /// and how often it may repeat. It also holds either a leaf parser (independent or
        /// dependent) with an optional fallback, or a list of child declarations for a node
        /// element.
        /// </summary>
        class XmlElementParsing
        {
            public XName ElementName { get; }
            public int MinOccurrence { get; }
            public int MaxOccurrence { get; }
            public IReadOnlyCollection<XmlElementParsing> Childs { get; }

            /// <summary>
            /// Decided only by which leaf constructor was used; node declarations count as
            /// independent.
            /// </summary>
            public bool IsInstrumentDependent
            {
                get { return ParseDependent != null; }
            }

            /// <summary>
            /// Node declarations never have a fallback. A missing mandatory node is therefore
            /// passed over at end of input, but it causes ArgumentException when another element
            /// appears in its place.
            /// </summary>
            public bool HasFallback
            {
                get { return IsInstrumentDependent ? FallbackDependent != null : FallbackIndependent != null; }
            }

            /// <summary>
            /// Independent parsers write into the single shared ConfigurationDataIndependent;
            /// dependent parsers write into the per-product-model ConfigurationDataDependent.
            /// </summary>
            public delegate void ActionParseIndependent(XElement elem, ConfigurationDataIndependent config, XmlElementParserCommonArgs commonArgs);

            public delegate void ActionParseDependent(XElement elem, ConfigurationDataDependent config, XmlElementParserCommonArgs commonArgs);

            public delegate void ActionFallbackIndependent(ConfigurationDataIndependent config,
                ResponseEngineConfigurationFallback fallback);

            public delegate void ActionFallbackDependent(ConfigurationDataDependent config,
                ResponseEngineConfigurationFallback fallback);

            public ActionParseIndependent ParseIndependent { get; }
            public ActionParseDependent ParseDependent { get; }
            public ActionFallbackIndependent FallbackIndependent { get; }
            public ActionFallbackDependent FallbackDependent { get; }

            /// <summary>
            /// xml element parser for instrument independent elements.
            /// </summary>
            /// <param name="elementName">name of element to parse</param>
            /// <param name="parseIndependent">the parser function</param>
            /// <param name="minOcc">minimum count of occurrences</param>
            /// <param name="maxOcc">maximum count of occurrence</param>
            /// <param name="fallbackIndependent">the fallback function</param>
            public XmlElementParsing(XName elementName,
                ActionParseIndependent parseIndependent,
                int minOcc = 1,
                int maxOcc = 1,
                ActionFallbackIndependent fallbackIndependent = null)
            {
                // ParseDependent stays null, which keeps IsInstrumentDependent false and routes
                // this declaration through the independent parse and fallback paths.
                ElementName = elementName;
                MinOccurrence = minOcc;
                MaxOccurrence = maxOcc;
                ParseIndependent = parseIndependent;
                ParseDependent = null;
                Childs = Array.Empty<XmlElementParsing>();
                FallbackIndependent = fallbackIndependent;
                FallbackDependent = null;
            }

            /// <summary>
            /// xml element parser for instrument dependent elements.
            /// </summary>
            /// <param name="elementName">name of element to parse</param>
            /// <param name="parseDependent">the parser function</param>
            /// <param name="minOcc">minimum count of occurrences</param>
            /// <param name="maxOcc">maximum count of occurrence</param>
            /// <param name="fallbackDependent">the fallback function</param>
            public XmlElementParsing(XName elementName,
                ActionParseDependent parseDependent,
                int minOcc = 1,
                int maxOcc = 1,
                ActionFallbackDependent fallbackDependent = null)
            {
                // ParseDependent is set and ParseIndependent is not, so IsInstrumentDependent is
                // true and HasFallback looks only at FallbackDependent.
                ElementName = elementName;
                MinOccurrence = minOcc;
                MaxOccurrence = maxOcc;
                ParseIndependent = null;
                ParseDependent = parseDependent;
                Childs = Array.Empty<XmlElementParsing>();
                FallbackDependent = fallbackDependent;
                FallbackIndependent = null;
            }

            /// <summary>
            /// xml element parser for node elements.
            /// </summary>
            /// <param name="elementName">name of xml element to parse</param>
            /// <param name="childs">node elements parsers</param>
            /// <param name="minOcc">minimum count of occurrences</param>
            /// <param name="maxOcc">maximum count of occurrence</param>
            public XmlElementParsing(XName elementName,
                IReadOnlyCollection<XmlElementParsing> childs,
                int minOcc = 1,
                int maxOcc = 1)
            {
                // Both parsers stay null and Childs carries the child table, which makes
                // ParseElements recurse into the element's children instead of calling a parser.
                ElementName = elementName;
                MinOccurrence = minOcc;
                MaxOccurrence = maxOcc;
                ParseIndependent = null;
                ParseDependent = null;
                Childs = childs;
                FallbackIndependent = null;
                FallbackDependent = null;
            }
        }

        /// <summary>
        /// Order matters: ParseElements expects the root's children in exactly this sequence and
        /// only moves forward, so an element whose declaration has already been passed is never
        /// matched to it. The table is static and shared by all instances; it holds only names,
        /// bounds and delegates.
        /// </summary>
        static readonly XmlElementParsing[] topLevelElements =
        {
            new XmlElementParsing(XName.Get("SimulationFrequencies"),
                new[]
                {
                    new XmlElementParsing(XName.Get("DefaultFrequencies"),
                        (XElement elem, ConfigurationDataIndependent config, XmlElementParserCommonArgs args) =>
                        {
                            // ParseList throws when the count attribute and the number of values
                            // differ. The caller then runs the fallback, which copies the
                            // fallback's DefaultFrequencies into a new list.
                            config.FreqsDefault = ParseList<double>(elem);
                        },
                        1,
                        1,
                        (config, fb) => config.FreqsDefault = new List<double>(fb.DefaultFrequencies))
                },
                1,
                1),
            new XmlElementParsing(XName.Get("PredefSimulationLevel"),
                ParsePredefinedSimulationLevel,
                1,
                1),
            new XmlElementParsing(XName.Get("InputOutput"),
                new[]
                {
                    new XmlElementParsing(XName.Get("DefaultInputLevelGrid"),
                        (XElement elem, ConfigurationDataIndependent config, XmlElementParserCommonArgs args) =>
                        {
                            // Same count-checked parse as the default frequencies; on failure or
                            // absence, the fallback's DefaultInputLevelGrid is copied.
                            config.InpLevelGridDefault = ParseList<double>(elem);
                        },
                        1,
                        1,
                        (config, fb) => config.InpLevelGridDefault = new List<double>(fb.DefaultInputLevelGrid))
                },
                1,
                1),
            new XmlElementParsing(XName.Get("Presentation"),
                new[]
                {
                    new XmlElementParsing(XName.Get("Smoothing"),
                        ParseSmoothing,
                        1,
                        1),
                    new XmlElementParsing(XName.Get("BroadbandGridConversion"),
                        ParseBroadbandGridConversion,
                        1,
                        1),
                    new XmlElementParsing(XName.Get("FrequencyRanges"),
                        (XElement elem, ConfigurationDataIndependent config, XmlElementParserCommonArgs args) =>
                        {
                            // No fallback is declared for this element, so a parse failure is only
                            // logged and the range list is not assigned.
                            config.FrequencyRangesWithDependencies = ParseFrequencyRangeDependencies(elem);
                        },
                        1,
                        1)
                },
                1,
                1),
            new XmlElementParsing(XName.Get("SignalGenerator"),
                new[]
                {
                    new XmlElementParsing(XName.Get("BroadbandStimuliKey"),
                        new[]
                        {
                            new XmlElementParsing(XName.Get("Stimulus"),
                                ParseStimulusConfiguration,
                                1,
                                int.MaxValue)
                        }, 1, 1),
                },
                1,
                1),
            new XmlElementParsing(XName.Get("CurveCalculatorNames"),
                ParseCurveCalculatorNames,
                1,
                1),
            new XmlElementParsing(XName.Get("NeedsTargetShaping"),
                (XElement elem, ConfigurationDataDependent config, XmlElementParserCommonArgs args) =>
                {
                    // Dependent entry that appends the stimulus names listed in stimulusTypes. An
                    // absent or empty attribute adds nothing, so no stimulus needs shaping for
                    // that instrument. All names are parsed before AddRange, so one unknown name
                    // adds none of them and triggers the fallback.
                    config.NeedsTargetShaping.AddRange(ParseAttributeToEnumList<StimuliType>(elem, "stimulusTypes"));
                },
                1,
                1,
                (config, fb) =>
                {
                    // The fallback marks every StimuliType except NoStimuli as needing target
                    // shaping.
                    config.NeedsTargetShaping.AddRange(
                        Enum.GetValues(typeof(StimuliType)).Cast<StimuliType>().Where(st => st != StimuliType.NoStimuli));
                }),
            new XmlElementParsing(XName.Get("KneepointChangeType"),
                ParseKneepointChangeType,
                0,
                int.MaxValue),
            new XmlElementParsing(XName.Get("AcousticalResultNames"),
                ParseAcousticalResultNames,
                0,
                1),
            new XmlElementParsing(XName.Get("FrequencyLowering"), new[] {
                new XmlElementParsing(XName.Get("EnableHFStates"),
                    (XElement elem, ConfigurationDataIndependent config, XmlElementParserCommonArgs args) => {
                        // Each FrequencyLowering child sets one field of the same
                        // FrequencyLowering object. Each child's fallback replaces that whole
                        // object with the fallback's instance, so values set by earlier siblings
                        // are lost when a later sibling falls back.
                        config.FrequencyLowering.hFEnable = ResponseEngineConfigurationTrimmerUtility.ParseConfig<HFEnable>(elem, args.Logger);
                    },
                    1,
                    1,
                    (config, fb) => config.FrequencyLowering = fb.FrequencyLowering),
                new XmlElementParsing(XName.Get("WeightTrimmerStates"),
                    (XElement elem, ConfigurationDataIndependent config, XmlElementParserCommonArgs args) => {
                        // Sets the weight field; its fallback replaces the whole object, as
                        // described for EnableHFStates.
                        config.FrequencyLowering.weight = ResponseEngineConfigurationTrimmerUtility.ParseConfig<Weight>(elem, args.Logger);
                    },
                    1,
                    1,
                    (config, fb) => config.FrequencyLowering = fb.FrequencyLowering),
                new XmlElementParsing(XName.Get("SourceDestinationTrimmerStates"),
                    (XElement elem, ConfigurationDataIndependent config, XmlElementParserCommonArgs args) => {
                        // Sets the source/destination field; its fallback also replaces the whole
                        // object.
                        config.FrequencyLowering.sourceDestination = ResponseEngineConfigurationTrimmerUtility.ParseConfig<SourceDestination>(elem, args.Logger);
                    },
                    1,
                    1,
                    (config, fb) => config.FrequencyLowering = fb.FrequencyLowering) }, 1, 1)
        };

        #endregion Parser data structures

        /// <summary>
        /// These properties return the live parsed objects, not copies.
        /// </summary>
        public IReadOnlyList<double> DefaultFrequencies { get { return configDataIndependent.FreqsDefault; } }
        public IReadOnlyList<double> DefaultInputLevelGrid { get { return configDataIndependent.InpLevelGridDefault; } }
        public IReadOnlyList<string> CurveCalculatorNames { get { return configDataIndependent.CurveCalculatorNames; } }
        /// <summary>
        /// Taken from AudiologicalConstants, not from the XML.
        /// </summary>
        public IReadOnlyList<double> AudiologicalFrequencies { get { return AudiologicalConstants.AudFrequencies; } }
        public FrequencyLowering FrequencyLowering { get { return configDataIndependent.FrequencyLowering; } }

        #region Api

        /// <summary>
        /// Read by the this.Log() calls of this class; null when no logger was injected.
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Get the predefined signal on the resulting curve level of some simulation
        /// response types. These are for example used for master hearing aid and
        /// insertion gain.
        /// </summary>
        public double? GetPredefinedLevel(CurveType cT, ResponseMetaType rMT, StimuliType sT, out bool isOffsetLevel)
        {
            // Searches both level groups. A level found in more than one group is treated as a
            // configuration conflict.
            double? levelResult = null;
            isOffsetLevel = false;
            var foundLevels = 0;
            // Lifted to nullable so it can form the same tuple type as the dictionary keys.
            StimuliType? stimulusType = sT;

            foreach (var predefLvl in configDataIndependent.PredefLevels)
            {
                // Within a group, an entry for the exact stimulus wins. The continue skips that
                // group's any-stimulus entry, so one group counts at most once.
                if (predefLvl.Levels.ContainsKey(Tuple.Create(cT, rMT, stimulusType)))
                {
                    levelResult = predefLvl.Levels[Tuple.Create(cT, rMT, stimulusType)].Item1;
                    isOffsetLevel = predefLvl.IsOffsetLevel;
                    this.Log().Info(predefLvl.Levels[Tuple.Create(cT, rMT, stimulusType)].Item2);
                    foundLevels++;
                    continue;
                }

                // Otherwise the group's entry keyed with a null stimulus applies to any stimulus.
                if (predefLvl.Levels.ContainsKey(Tuple.Create(cT, rMT, (StimuliType?)null)))
                {
                    levelResult = predefLvl.Levels[Tuple.Create(cT, rMT, (StimuliType?)null)].Item1;
                    isOffsetLevel = predefLvl.IsOffsetLevel;
                    this.Log().Info(predefLvl.Levels[Tuple.Create(cT, rMT, (StimuliType?)null)].Item2);
                    foundLevels++;
                }
            }

            // Example: input levels define (c, m, null) and offset levels define (c, m, s).
            // Querying (c, m, s) finds one in each group, so foundLevels becomes 2 and the call
            // throws. When only one group matches, its level and its IsOffsetLevel flag are
            // returned.
            if (foundLevels > 1)
            {
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "A conflict has occurred between input level and offset level, please check the configuration!"));
            }

            // Null when neither group has a matching entry; isOffsetLevel is then false.
            return levelResult;
        }

        /// <summary>
        /// returns the 1/24 octave Signal associated with this stimulus type.
        /// </summary>
        /// <param name="stimuliType">stimulus identifier</param>
        /// <returns>Spectrum matching that stimulus</returns>
        public Spectrum GetBroadbandSpectrum(StimuliType stimuliType, HipcConfiguration instrument)
        {
            // Starts as an empty Spectrum, which is returned unchanged when the stimulus has no
            // configured constants key.
            Spectrum result = new Spectrum();

            try
            {
                // StimulusToConfigKey is filled from the
                // SignalGenerator/BroadbandStimuliKey/Stimulus elements. Its value is a
                // constants-model key, not a spectrum.
                if (configDataIndependent.StimulusToConfigKey.ContainsKey(stimuliType))
                {
                    bool isOk = false;
                    // The instrument-specific constant is tried first, and only when an instrument
                    // is given.
                    if (instrument != null)
                    {
                        double[][] spec = null;
                        // TryGetConstant reports availability through isOk; a non-null spec is
                        // converted even when isOk is false.
                        isOk = constantsModel.TryGetConstant(configDataIndependent.StimulusToConfigKey[stimuliType], instrument.ToHearingDeviceConfiguration(), out spec);
                        if (spec != null)
                        {
                            result = spec.ToSpectrum();
                        }
                    }
                    // Reached without an instrument or when the instrument-specific lookup failed;
                    // GetConstant is then asked for the same key.
                    if (!isOk)
                    {
                        this.Log().Warn(
                        "GetBroadbandSpectrum {0} {1}{2} -> try use instrument independent version",
                        stimuliType,
                        instrument == null ? "has no instrument passed" : $"is not available for instrument",
                        instrument == null ? "" : $" '{instrument.ProductModel()}'");
                        result = constantsModel.GetConstant<double[][]>(configDataIndependent.StimulusToConfigKey[stimuliType], instrument.ToHearingDeviceConfiguration()).ToSpectrum();
                    }
                }
                else
                {
                    this.Log().Warn(
                        "No config key for this stimulus'{0}'", stimuliType);
                }
            }
            catch (Exception)
            {
                // Any lookup exception is logged with the stimulus and rethrown to the caller.
                this.Log().Error("No DB access/key for accessing Spectrum'{0}'", stimuliType);
                throw;
            }

            // This check only logs; a possibly empty spectrum is still returned.
            if (result.Frequencies == null || result.Values == null)
            {
                this.Log().Error("No {0} found->empty signal is generated and returned", stimuliType);
            }

            return result;
        }

        /// <summary>
        /// Get instrument's telecoil input source
        /// </summary>
        /// <param name="hipcConfiguration">The configuration</param>
        /// <returns>The input source</returns>
        public InputSource GetProgramBasedInputSource(HipcConfiguration hipcConfiguration, string programTemplate)
        {
            // Asks the variability model for the variants of TelecoilShoeInputGain in the given
            // program template.
            var variants = variabilityModel.GetVariants(hipcConfiguration.ToHearingDeviceConfiguration(),
                programTemplate,
                "PTM.TelecoilShoeInputGain");

            // Returns Shoe only when exactly one variant exists and it is the Default one. Zero
            // variants, several variants or any other single variant all yield Telecoil.
            if (variants.Length == 1 && variants.Single() == "PTM.TelecoilShoeInputGain.Default")
            {
                return InputSource.Shoe;
            }

            return InputSource.Telecoil;
        }

        public Dictionary<CurveType, int> SmoothingConfig { get { return this.configDataIndependent.CurveTypeToSmootingWindowMap; } }
        public bool CanModifyBroadBandGrid(StimuliType stimuliType, CurveType curveType, ResponseMetaType responseMetaType)
        {
            // A listed stimulus, curve type or response meta type alone blocks the conversion. The
            // lists come from ParseBroadbandGridConversion and stay empty if it assigned nothing.
            if (configDataIndependent.BroadBandGridStimuliTypeBlackList.Contains(stimuliType)
                || configDataIndependent.BroadBandGridCurveTypeBlackList.Contains(curveType)
                || configDataIndependent.BroadBandGridResponseMetaTypeBlackList.Contains(responseMetaType))
            {
                FormattableString formattableString = $"No broadband grid conversion for {stimuliType}-{curveType}-{responseMetaType}";
                this.Log().Info(formattableString.ToString((CultureInfo.InvariantCulture)));
                return false;
            }

            return true;
        }
        /// <summary>
        /// Get instrument specific center frequencies for fractional octave synchronous simulations.
        /// </summary>
        /// <param name="instrumentKey">The instruments configuration key.</param>
        /// <returns>The frequencies.</returns>
        public double[] Get3rdOctaveCenterFreq(HipcConfiguration instrumentKey)
        {
            // Read straight from the constants model for the instrument's configuration, not from
            // the XML; the two methods below work the same way.
            return constantsModel.GetConstant<double[]>("ASTHI.OneThirdOctaveCenterFreq", instrumentKey.ToHearingDeviceConfiguration());
        }

        /// <summary>
        /// Get instrument specific factor for fractional octave synchronous simulations.
        /// </summary>
        /// <param name="instrumentKey">The instruments configuration key.</param>
        /// <returns>The factor.</returns>
        public double Get24thOctaveCorrectionFactor(HipcConfiguration instrumentKey)
        {
            return constantsModel.GetConstant<double>("ASTHI.BW24Factor", instrumentKey.ToHearingDeviceConfiguration());
        }

        /// <summary>
        /// Get instrument specific upper frequency factor for fractional octave synchronous simulations.
        /// </summary>
        /// <param name="instrumentKey">The instruments configuration key.</param>
        /// <returns>The factor.</returns>
        public double Get3rdOctaveUpperFreqFactor(HipcConfiguration instrumentKey)
        {
            return constantsModel.GetConstant<double>("ASTHI.OneThirdOctaveUpperFreqFactor", instrumentKey.ToHearingDeviceConfiguration());
        }

        public bool NeedsTargetShaping(HipcConfiguration instrument, StimuliType stimulusType)
        {
            // The first call for a product model triggers a full dependent parse of the XML
            // through the cache; later calls for that model reuse the cached list.
            if (configDataDependentCache.Get(instrument).NeedsTargetShaping.Contains(stimulusType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mapping between resulting curve to the gain / simulated signal names.
        /// </summary>
        /// <param name="responseMetaType">e.g., Real or Unaided.</param>
        /// <param name="curveType">The curve in focus.</param>
        /// <param name="gainName">On output, the name of the curve gain or null if this does not exist.</param>
        /// <param name="outputName">On output, the name of the simulated curve or null if this does not exist.</param>
        /// <returns>True if the mapping exists.</returns>
        public bool GetAcousticalResultName(
            ResponseMetaType responseMetaType,
            CurveType curveType,
            out AcousticalTransferFunctionName gainName,
            out AcousticalSignalName outputName)
        {
            // Both names start at 0, the same value the parser uses for a name that was not given.
            bool result = false;
            gainName = 0;
            outputName = 0;

            // The first matching entry in document order wins. An entry with an empty type list
            // accepts any value of that type.
            foreach (AcousticalResultNameConfig countConfig in configDataIndependent.AcousticalResultNames)
            {
                if (countConfig.responseMetaTypes.Any() && !countConfig.responseMetaTypes.Contains(responseMetaType))
                {
                    continue;
                }
                if (countConfig.curveTypes.Any() && !countConfig.curveTypes.Contains(curveType))
                {
                    continue;
                }

                // An entry that gave neither gainName nor outputName still matches, returning true
                // with both names 0.
                gainName = countConfig.resultingGainName;
                outputName = countConfig.resultingOutputName;
                result = true;
                break;
            }

            return result;
        }

        public SmoothingData GetSmoothingConfiguration(ResponseMetaType responseMetaType, CurveType curveType)
        {
            // Returned with type Undefined when no configuration matches.
            SmoothingData result = new SmoothingData() { Type = SmoothingType.Undefined };

            // The first match in document order wins, and empty type lists act as wildcards, as in
            // GetAcousticalResultName. An absent responseMetaTypePattern was already expanded to
            // every ResponseMetaType at parse time.
            foreach (SmoothingConfiguration smoothingConfig in configDataIndependent.SmoothingConfigurations)
            {
                if (smoothingConfig.responseMetaTypes.Any() && !smoothingConfig.responseMetaTypes.Contains(responseMetaType))
                {
                    continue;
                }

                if (smoothingConfig.curveTypes.Any() && !smoothingConfig.curveTypes.Contains(curveType))
                {
                    continue;
                }

                // Returns the stored SmoothingData object itself, so every caller for this
                // combination gets the same instance.
                result = smoothingConfig.smoothingData;
                break;
            }

            return result;
        }

        /// <summary>
        /// Returns a change kneepoint type which shall be used for computation of a certain broadband
        /// master hearing aid simulation response.
        /// </summary>
        /// <param name="instrument">The instrument to which the rule apply.</param>
        /// <param name="rationaleName">This is the rationale name which each correction rule has as class property.</param>
        /// <returns>The change kneepoint type to use.</returns>
        public ChangeKneepointType GetChangeKneepointType(HipcConfiguration instrument, string rationaleName)
        {
            // Patterns are tried in the document order of the KneepointChangeType elements that
            // matched this instrument, and the first match wins. IsMatch is unanchored, so a
            // pattern matches anywhere inside the rationale name unless it uses ^ and $.
            foreach (Tuple<Regex, ChangeKneepointType> countConfig in
                configDataDependentCache.Get(instrument).KneepointChangeTypes)
            {
                if (countConfig.Item1.IsMatch(rationaleName))
                {
                    return countConfig.Item2;
                }
            }

            // Also the result when the instrument has no kneepoint entries at all.
            return ChangeKneepointType.NoChange;
        }

        public FrequencyRange GetFrequencyRange(ResponseType ResponseType, CurveType CurveType, StimuliType StimuliType, string rationale)
        {
            // Builds every combination of each argument or null: 2×2×2×2 = 16 tuples. Comparing
            // configured tuples against this set by equality makes a configured null component act
            // as a wildcard.
            var CombinationTree = new List<Tuple<ResponseType?, CurveType?, StimuliType?, string>>();
            var responseCombo = new List<ResponseType?>
            {
                null,
                ResponseType,
            };

            var curveCombo = new List<CurveType?>
            {
                null,
                CurveType,
            };

            var stimuliCombo = new List<StimuliType?>
            {
                null,
                StimuliType,
            };

            var rationaleCombo = new List<string>
            {
                null,
                rationale,
            };

            responseCombo.SelectMany(l1 => curveCombo, (l1, l2) => new { l1, l2 })
                         .SelectMany(a => stimuliCombo, (a, l3) => new { a.l1, a.l2, l3 })
                         .SelectMany(a => rationaleCombo, (a, l4) => new { a.l1, a.l2, a.l3, l4 })
                         .ForEach(n => CombinationTree.Add(Tuple.Create(n.l1, n.l2, n.l3, n.l4)));

            // Automatic ranges were stored before explicit ones, so they are tried first; the
            // first dependency that matches returns its range.
            foreach (FrequencyRangeDependencies FrequencyRangeCollection in configDataIndependent.FrequencyRangesWithDependencies)
            {
                foreach (Tuple<ResponseType?, CurveType?, StimuliType?, string> depGroup in FrequencyRangeCollection.Dependencies)
                {
                    // Type components must equal the argument or be null. A missing rationaleType
                    // matches any rationale, because an empty pattern matches every string. A
                    // given rationaleType is applied as an unanchored regex. Example: dependency
                    // (null, c, null, "NAL") matches query (r, c, s, "NAL-NL2") through the
                    // combination (null, c, null, "NAL-NL2").
                    if (
                        CombinationTree.Any(tuple =>
                        depGroup?.Item1 == tuple.Item1 &&
                        depGroup?.Item2 == tuple.Item2 &&
                        depGroup?.Item3 == tuple.Item3 &&
                       (depGroup?.Item4 == null && tuple.Item4 == null ||
                       Regex.Match(tuple.Item4 ?? "", depGroup?.Item4 ?? "").Success)))
                    {
                        string BaseString = $"FrequencyRange match for {depGroup.Item1}-{depGroup.Item2}-{depGroup.Item3}-{depGroup.Item4}" +
                        $" with min{(FrequencyRangeCollection.FrequencyRange==null ? "set to automatic" : FrequencyRangeCollection.FrequencyRange.LowerLimit.ToString(CultureInfo.InvariantCulture))}/ max{(FrequencyRangeCollection.FrequencyRange==null ? "set to automatic" : FrequencyRangeCollection.FrequencyRange.UpperLimit.ToString(CultureInfo.InvariantCulture))}";
                        this.Log().Info(BaseString);
                        // Returns null for an automatic range, the same value returned when
                        // nothing matches; only the log tells the two cases apart.
                        return FrequencyRangeCollection.FrequencyRange;
                }
                }
            }
            // Error if no FrequencyRange is found
            FormattableString ErrorString = $"No FrequencyRange found for {ResponseType}-{CurveType}-{StimuliType}-{rationale}";
            // Logged as an error but not thrown.
            this.Log().Error(FormattableString.Invariant(ErrorString));
            return null;
        }

        /// <summary>
        /// Method used by the factory to initialize the newly constructed object before returning.
        /// </summary>
        public void Initialize()
        {
            // Re-initialize cache for configuration data dependent on instruments.
            configDataDependentCache = new ConfigurationDataDependentCache(ParseConfiguration, this.Log());

            // Parse configuration data independent on instruments.
            ParseConfiguration(null, null);
        }

        /// <summary>
        /// Initialize runs last because the parse reads parameters and logs, and matchParser must
        /// exist before any dependent parse evaluates match attributes.
        /// </summary>
        [ImportingConstructor]
        public ResponseEngineConfigurationXml(ResponseEngineConfigurationXmlParameters parameters,
                                              IQueryConstantsModel constantsModel,
                                              IQueryVariabilityModel variabilityModel,
                                              [Instance(IsOptional = true)] ILogging<ResponseEngineConfigurationXml> logging = null)
        {
            // Assigned before Initialize, which already logs through this.Log().
            Logging = logging;

            this.parameters = parameters;
            this.constantsModel = constantsModel;
            this.variabilityModel = variabilityModel;

            // Only the function name FVM is registered; it resolves against the variability model.
            var matchFunctions = new Dictionary<string, MatchParser.GetPropertyValue>()
            {
                { "FVM", GetMatchPropertyVariability }
            };

            matchParser = new MatchParser(matchFunctions);

            // Parses at once, so a constructed instance already holds the independent data and an
            // empty dependent cache; a wrong root tag makes construction fail.
            Initialize();
        }

        #endregion Api

        #region Parsing

        /// <summary>
        /// Runs the whole table walk once. With a null instrument only independent elements are
        /// parsed; with an instrument only dependent ones are parsed, into dependentConfigData.
        /// </summary>
        void ParseConfiguration(HipcConfiguration instrument, ConfigurationDataDependent dependentConfigData)
        {
            // A new fallback object for each pass, shared through commonArgs by every fallback
            // delegate of that pass.
            var fallback = new ResponseEngineConfigurationFallback();

            // A wrong root name aborts the pass with ArgumentException before any element is read.
            if (parameters.RootElement.Name != XName.Get("ResponseEngineConfiguration"))
            {
                var errorMsg = FormattableString.Invariant($"Invalid root tag '{parameters.RootElement.Name}' must be '{"ResponseEngineConfiguration"}'");
                this.Log().Error(errorMsg);
                throw new ArgumentException(errorMsg);
            }

            // Only the root's direct children are walked against the top-level table; deeper
            // levels come from the node recursion in ParseElements.
            ParseElements(topLevelElements, parameters.RootElement.Elements(), instrument, dependentConfigData, new XmlElementParserCommonArgs()
            {
                Logger = this.Log(),
                Fallback = fallback
            });
        }

        /// <summary>
        /// Walks declarations and XML elements with two cursors. The element cursor advances once
        /// an element is consumed or discarded. The declaration cursor advances when a different
        /// name arrives and the current declaration has enough occurrences or a fallback. Both
        /// passes use the same walk: the closures below turn the other kind of element into a
        /// counted no-op, so declaration positions line up with and without an instrument.
        /// </summary>
        void ParseElements(IReadOnlyCollection<XmlElementParsing> xmlParsing,
                                  IEnumerable<XElement> elements,
                                  HipcConfiguration instrument,
                                  ConfigurationDataDependent dependentConfigData,
                                  XmlElementParserCommonArgs commonArgs)
        {
            var productModel = instrument.ProductModel();

            // Applies an independent fallback only in the instrument-less pass, so instrument
            // passes never overwrite the shared independent data.
            Func<XmlElementParsing, bool> fcnUseIndependentFallback =
                locParsing =>
                {
                    if (instrument != null)
                    {
                        this.Log().Debug(FormattableString.Invariant(
                            $"Skip use fallback for independent element {locParsing.ElementName} for instrument {productModel}"));
                        return true;
                    }

                    locParsing.FallbackIndependent?.Invoke(configDataIndependent, commonArgs.Fallback);
                    return true;
                };
            Func<XElement, XmlElementParsing, bool> fcnParseIndependent =
                (element, locParsing) =>
                {
                    // In an instrument pass the shared independent data is left untouched; the
                    // element still counts so the walk keeps its position.
                    if (instrument != null)
                    {
                        this.Log().Debug(FormattableString.Invariant(
                            $"Skip independent element {element.Name} for instrument {productModel}"));
                        return true;
                    }

                    this.Log().Debug(FormattableString.Invariant($"Start parse independent element {element.Name}"));

                    // Parse errors never escape. They trigger the fallback if one exists;
                    // otherwise the element is only logged, and it still counts as an occurrence.
                    try
                    {
                        locParsing.ParseIndependent(element, configDataIndependent, commonArgs);
                    }
                    catch (Exception ex)
                    {
                        if (locParsing.FallbackIndependent != null)
                        {
                            this.Log().Error(FormattableString.Invariant($"Error by parsing element {element.Name}, error = '{ex.Message}' -> use fallback!"));
                            fcnUseIndependentFallback(locParsing);
                        }
                        else
                        {
                            this.Log().Error(FormattableString.Invariant($"Error by parsing element {element.Name}, error = '{ex.Message}' ignore it!"));
                        }
                    }

                    this.Log().Debug(FormattableString.Invariant($"End parse independent element {element.Name}"));

                    return true;
                };
            // Mirrors the independent fallback: dependent fallbacks run only when an instrument is
            // given.
            Func<XmlElementParsing, bool> fcnUseDependentFallback =
                locParsing =>
                {
                    if (instrument == null)
                    {
                        this.Log().Debug(FormattableString.Invariant(
                            $"Skip use fallback of dependent element {locParsing.ElementName} for NO instrument"));
                        return true;
                    }

                    locParsing.FallbackDependent?.Invoke(dependentConfigData, commonArgs.Fallback);
                    return true;
                };
            Func<XElement, XmlElementParsing, bool> fcnParseDependent =
                (element, locParsing) =>
                {
                    // Skipped but counted in the instrument-less pass, so the walk keeps its
                    // position.
                    if (instrument == null)
                    {
                        this.Log().Debug(FormattableString.Invariant(
                            $"Skip dependent element {element.Name} for NO instrument"));
                        return true;
                    }

                    this.Log().Debug(FormattableString.Invariant(
                        $"Start parse dependent element {element.Name} for instrument {productModel}"));

                    // A dependent element whose match attribute does not apply to this instrument
                    // returns false and is not counted. Example: with two NeedsTargetShaping
                    // elements and an instrument matching only the second, the first leaves the
                    // count at 0 and the second raises it to 1, within the maximum of 1.
                    if (!ElementMatches(element, instrument))
                    {
                        this.Log().Debug(FormattableString.Invariant(
                            $"Skip not matching element {element.Name} for instrument {productModel}"));
                        return false;
                    }

                    try
                    {
                        locParsing.ParseDependent(element, dependentConfigData, commonArgs);
                    }
                    catch (Exception ex)
                    {
                        this.Log().Error(FormattableString.Invariant($"Parsing error '{ex.Message}' -> use fallback!"));

                        // The fallback is applied only when a data object exists; otherwise the
                        // error is just logged.
                        if (locParsing.FallbackDependent != null && dependentConfigData != null)
                        {
                            this.Log().Error(FormattableString.Invariant($"Error by parsing element {element.Name}, error = '{ex.Message}' -> use fallback!"));
                            fcnUseDependentFallback(locParsing);
                        }
                        else
                        {
                            this.Log().Error(FormattableString.Invariant($"Error by parsing element {element.Name}, error = '{ex.Message}' -> ignore it!"));
                        }
                    }

                    this.Log().Debug(FormattableString.Invariant(
                        $"End parse dependent element {element.Name} for instrument {productModel}"));

                    return true;
                };

            // parsedElements counts the occurrences consumed for currentParsing and is reset each
            // time setNextParsing moves on.
            var parsingIndex = 0;
            var parsedElements = 0;
            XmlElementParsing currentParsing = null;

            // Advances to the next declaration, or to null when the table is exhausted, and
            // returns whether one remains.
            Func<bool> setNextParsing = () =>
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
                return currentParsing != null;
            };
            // Primes currentParsing with the first declaration, or null for an empty table.
            setNextParsing();
            bool doParse = true;

            // When doParse is false the index stays put, so the same element is checked again
            // against the next declaration.
            for (int elemIndex = 0; elemIndex < elements.Count(); elemIndex = doParse ? elemIndex + 1 : elemIndex)
            {
                doParse = true;
                XElement element = elements.ElementAt(elemIndex);

                // The name differs from the current declaration, or no declaration is left: move
                // on, skip the element, use a fallback or fail.
                if (currentParsing == null || element.Name != currentParsing.ElementName)
                {
                    // The current declaration is satisfied, so it is closed without a fallback.
                    // The upper bound matters only here: extra same-named elements are still
                    // parsed, and a count above MaxOccurrence sends the next different element
                    // down the fallback or error branch.
                    if (currentParsing != null &&
                            currentParsing.MinOccurrence <= parsedElements && parsedElements <= currentParsing.MaxOccurrence)
                    {
                        doParse = false;
                        setNextParsing();
                    }
                    else if (currentParsing == null)
                    {
                        // Surplus trailing elements are logged and skipped; doParse stays true, so
                        // the loop moves on to the next element.
                        this.Log().Error(FormattableString.Invariant($"No more xml element expected -> ignore element {element.Name}!"));
                    }
                    else if (currentParsing.HasFallback)
                    {
                        // A missing or under-counted declaration that has a fallback gets it, and
                        // then the same element is compared with the next declaration.
                        if (currentParsing.IsInstrumentDependent)
                        {
                            fcnUseDependentFallback(currentParsing);
                        }
                        else
                        {
                            fcnUseIndependentFallback(currentParsing);
                        }
                        doParse = false;
                        setNextParsing();
                    }
                    else
                    {
                        // Example: SimulationFrequencies is expected but InputOutput appears. The
                        // node has no fallback and no occurrences, so the whole pass fails with
                        // ArgumentException.
                        var errorMsg = FormattableString.Invariant($"Xml element {currentParsing.ElementName} expected but {element.Name} found and no fallback defined!");
                        this.Log().Error(errorMsg);
                        throw new ArgumentException(errorMsg);
                    }
                }
                else
                {
                    var retVal = true;

                    // A node declaration parses its children recursively, with its own child table
                    // and its own cursors.
                    if (currentParsing.Childs != null && currentParsing.Childs.Count > 0)
                    {
                        this.Log().Debug(FormattableString.Invariant($"Start parse element {element.Name}"));

                        ParseElements(
                            currentParsing.Childs,
                            element.Elements(),
                            instrument,
                            dependentConfigData,
                            commonArgs);

                        this.Log().Debug(FormattableString.Invariant($"End parse element {element.Name}"));
                    }
                    else
                    {
                        // Only a dependent element that did not match the instrument returns false
                        // here.
                        retVal = currentParsing.IsInstrumentDependent
                                     ? fcnParseDependent(element, currentParsing)
                                     : fcnParseIndependent(element, currentParsing);
                    }

                    // Trailing declarations that never meet an element (end of input) are
                    // checked against MinOccurrence after the loop.
                    if (retVal)
                    {
                        // Node elements always count once, whatever their children produced.
                        ++parsedElements;
                    }
                }
            }

            // Declarations left at the end of input use their fallback when below MinOccurrence.
            while (currentParsing != null)
            {
                // Declarations below MinOccurrence that have no fallback are passed over silently
                // here, unlike the in-loop case, which throws.
                if (parsedElements < currentParsing.MinOccurrence && currentParsing.HasFallback)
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
                setNextParsing();
            }
        }

        /// <summary>
        /// Decides whether a dependent element applies to the instrument.
        /// </summary>
        bool ElementMatches(XElement element, HipcConfiguration instrument)
        {
            var match = element.Attribute(XName.Get("match"));
            // No match attribute means the element applies to every instrument.
            if (match == null)
            {
                return true;
            }
            var result = false;

            try
            {
                // Evaluation errors are logged and treated as no match, so a failing expression
                // drops the element instead of aborting the pass.
                result = matchParser.Evaluate(match.Value, instrument);
            }
            catch (Exception error)
            {
                // if an error occurs do not parse the element and so exclude it
                this.Log().Error(FormattableString.Invariant($"Exception by using the match parser -> let not match the element. Exception message '{error.Message}'"));
            }

            return result;
        }

        /// <summary>
        /// Fills PredefLevels with exactly two groups, input and offset, each flagged by
        /// IsOffsetLevel for GetPredefinedLevel.
        /// </summary>
        static void ParsePredefinedSimulationLevel(XElement element, ConfigurationDataIndependent configData, XmlElementParserCommonArgs commonArgs)
        {
            var lvlInput = ParsePredefinedSimulationLevel(element.Elements("InputLevels"), "InputLevel", commonArgs);
            var lvlOffset = ParsePredefinedSimulationLevel(element.Elements("OffsetLevels"), "OffsetLevel", commonArgs);
            configData.PredefLevels = new PredefLevels[] {
                    new PredefLevels() { Levels = lvlInput,  IsOffsetLevel=false},
                    new PredefLevels() { Levels = lvlOffset,  IsOffsetLevel=true}
                };
        }

        /// <summary>
        /// Each child names a SmoothingType by its local name and adds one SmoothingConfiguration.
        /// A bad child is logged and skipped without affecting the others.
        /// </summary>
        static void ParseSmoothing(XElement element, ConfigurationDataIndependent configData, XmlElementParserCommonArgs commonArgs)
        {
            // Counts only children that were added, so the index in the warning is the number of
            // valid children before the failing one.
            var confIdx = 0;

            foreach (XElement curSmoothingConfig in element.Elements())
            {
                SmoothingConfiguration smoothingConfig = new SmoothingConfiguration();

                try
                {
                    // Enum.Parse is case-sensitive here and throws for unknown names; the catch
                    // below turns that into a skip.
                    SmoothingType smoothingType = (SmoothingType)Enum.Parse(typeof(SmoothingType), curSmoothingConfig.Name.LocalName);

                    XAttribute responseMetaTypeAttribute = curSmoothingConfig.Attribute("responseMetaTypePattern");
                    XAttribute curveTypeAttribute = curSmoothingConfig.Attribute("curveTypePattern");

                    // Only curveTypePattern is mandatory; an absent responseMetaTypePattern means
                    // all response meta types.
                    if (curveTypeAttribute == null)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "attribute {0} is mandatory!", "curveTypePattern"));
                    }

                    smoothingConfig.responseMetaTypes = new List<ResponseMetaType>();

                    foreach (string responseMetaTypeName in Enum.GetNames(typeof(ResponseMetaType)))
                    {
                        // Patterns are unanchored regexes tested against every enum name. Example:
                        // pattern "Gain" selects every name containing Gain; "^Gain$" selects only
                        // an exact Gain. A pattern that matches nothing leaves the list empty,
                        // which the lookup treats as any value.
                        if (responseMetaTypeAttribute == null || Regex.Match(responseMetaTypeName, responseMetaTypeAttribute.Value).Success)
                        {
                            smoothingConfig.responseMetaTypes.Add((ResponseMetaType)Enum.Parse(typeof(ResponseMetaType), responseMetaTypeName));
                        }
                    }

                    smoothingConfig.curveTypes = new List<CurveType>();

                    foreach (string curveTypeName in Enum.GetNames(typeof(CurveType)))
                    {
                        if (Regex.Match(curveTypeName, curveTypeAttribute.Value).Success)
                        {
                            smoothingConfig.curveTypes.Add((CurveType)Enum.Parse(typeof(CurveType), curveTypeName));
                        }
                    }

                    // Undefined is what GetSmoothingConfiguration returns when nothing matches, so
                    // it is rejected as a configured type.
                    if (smoothingType == SmoothingType.Undefined)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Type can not be {0}", smoothingType));
                    }

                    if (smoothingType == SmoothingType.MovingAverage)
                    {
                        XAttribute windowWidthAttribute = curSmoothingConfig.Attribute("windowWidth");
                        XAttribute steepSlopeThresholdAttribute = curSmoothingConfig.Attribute("steepSlopeThreshold");
                        XAttribute steepSlopeFrequencyBoundaryAttribute = curSmoothingConfig.Attribute("steepSlopeFrequencyBoundary");

                        // windowWidth is required for MovingAverage; if it is missing, the parse
                        // throws and the child is skipped. The two steep-slope values default to
                        // 0.
                        int windowWidth = int.Parse(windowWidthAttribute.Value, CultureInfo.InvariantCulture);
                        int steepSlopeThreshold = int.Parse(steepSlopeThresholdAttribute != null ? steepSlopeThresholdAttribute.Value : "0", CultureInfo.InvariantCulture);
                        double steepSlopeFrequencyBoundary = double.Parse(steepSlopeFrequencyBoundaryAttribute != null ? steepSlopeFrequencyBoundaryAttribute.Value : "0", CultureInfo.InvariantCulture);

                        // Even non-zero widths are raised by one. Example: windowWidth="4" becomes
                        // 5 with a warning, while 0 stays 0 and 7 stays 7.
                        if ((windowWidth != 0) && ((windowWidth % 2) < 1))
                        {
                            windowWidth = windowWidth + 1;
                            commonArgs.Logger.Warn("the windowWidth must be odd, changed from {0} to {1}", windowWidthAttribute.Value, windowWidth);
                        }
                        smoothingConfig.smoothingData = new SmoothingDataMovingAverage()
                        {
                            WindowWidth = windowWidth,
                            SteepSlopeThreshold = steepSlopeThreshold,
                            SteepSlopeFrequencyBoundary = steepSlopeFrequencyBoundary,
                        };
                    }
                    else
                    {
                        smoothingConfig.smoothingData = new SmoothingData();
                    }

                    smoothingConfig.smoothingData.Type = smoothingType;
                    // Reached only when every check passed, so a failing child adds nothing.
                    configData.SmoothingConfigurations.Add(smoothingConfig);

                    ++confIdx;
                }
                catch (Exception error)
                {
                    commonArgs.Logger.Warn(
                        "Invalid smoothing child element {0}[{1} child] -> ignore it ({2})",
                        curSmoothingConfig.Name.LocalName, confIdx, error.Message);
                }
            }
        }

        /// <summary>
        /// Reads the three blacklists that CanModifyBroadBandGrid checks.
        /// </summary>
        private static void ParseBroadbandGridConversion(XElement element, ConfigurationDataIndependent configData, XmlElementParserCommonArgs commonArgs)
        {
            try
            {
                // The stimulus and response meta type lists are exact enum names separated by
                // spaces; an absent attribute gives an empty list.
                configData.BroadBandGridStimuliTypeBlackList = ParseAttributeToEnumList<StimuliType>(element, "stimuliTypeBlackList");
                configData.BroadBandGridResponseMetaTypeBlackList = ParseAttributeToEnumList<ResponseMetaType>(element, "responseMetaTypeBlackList");

                // Curve types are comma- or space-separated regex patterns tested against each
                // CurveType name. An absent attribute throws NullReferenceException, which the
                // ArgumentException handler below does not catch, so the table walk logs it.
                string[] curveTypeBlackList = element.Attribute("curveTypeBlackList").Value.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (CurveType curveType in Enum.GetValues(typeof(CurveType)))
                {
                    foreach (string curveTypeBL in curveTypeBlackList)
                    {
                        // Unanchored: a pattern matches any curve type name that contains it.
                        if (Regex.Match(curveType.ToString(), curveTypeBL).Success)
                        {
                            if (!configData.BroadBandGridCurveTypeBlackList.Contains(curveType))
                            {
                                configData.BroadBandGridCurveTypeBlackList.Add(curveType);
                            }
                            else
                            {
                                // A curve type selected by a second pattern is already listed, so
                                // it is logged instead of being added twice.
                                commonArgs.Logger.Warn(curveType.ToString() + "-> duplicate in config!");
                            }
                        }
                    }
                }
            }
            catch (ArgumentException ex)
            {
                // Catches unknown enum names; blacklists assigned before the failure stay in
                // place.
                commonArgs.Logger.Warn(FormattableString.Invariant($"Exception by parsing element {element.Name}, '{ex.Message}' -> use fallback!"));
            }
        }

        /// <summary>
        /// Maps one Stimulus element: the name attribute gives the StimuliType and the element text
        /// gives the constants key used by GetBroadbandSpectrum.
        /// </summary>
        static void ParseStimulusConfiguration(XElement element, ConfigurationDataIndependent configData, XmlElementParserCommonArgs commonArgs)
        {
            try
            {
                StimuliType stimuliType = (StimuliType)
                    Enum.Parse(typeof(StimuliType), element.Attribute(XName.Get("name")).Value);
                string configKey = element.Value;
                // A repeated stimulus name throws on Add and is logged, so the first key for that
                // stimulus is kept.
                configData.StimulusToConfigKey.Add(stimuliType, configKey);
            }
            catch (Exception error)
            {
                commonArgs.Logger.Warn(FormattableString.Invariant(
                    $"Error by parsing {element.Name}/{element.Attribute(XName.Get("name")).Value}, '{error.Message}' -> ignore it!"));
            }
        }

        static void ParseCurveCalculatorNames(XElement element, ConfigurationDataIndependent configData, XmlElementParserCommonArgs commonArgs)
        {
            if (element.Attribute(XName.Get("orderedNames")) != null)
            {
                // orderedNames is space-separated, and its order is preserved in
                // CurveCalculatorNames.
                var names = element.Attribute(XName.Get("orderedNames")).Value.Split(
                    new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                configData.CurveCalculatorNames = new List<string>(names);
                return;
            }

            commonArgs.Logger.Warn("Missing attribute '{0}' -> use fallback!",
                                   "orderedNames");
            // A missing attribute is handled here rather than through the table, which declares no
            // fallback for this element.
            configData.CurveCalculatorNames = new List<string>(commonArgs.Fallback.CurveCalculatorNames);
        }

        /// <summary>
        /// Returns automatic ranges first, then explicit ones, however they are interleaved in the
        /// XML. GetFrequencyRange depends on this order because it returns the first match.
        /// </summary>
        static List<FrequencyRangeDependencies> ParseFrequencyRangeDependencies(XElement freqRangesElem)
        {
            var retList = new List<FrequencyRangeDependencies>();

            foreach (XElement curAutoFreqRangeElem in freqRangesElem.Elements(XName.Get("AutomaticFrequencyRange")))
            {
                var freqRangeDependencies = new FrequencyRangeDependencies();
                retList.Add(ProcessFrequencyRangeDependency(curAutoFreqRangeElem, freqRangeDependencies));
            }
            foreach (XElement curFreqRangeElem in freqRangesElem.Elements(XName.Get("FrequencyRange")))
            {
                XAttribute minFreqAttr = curFreqRangeElem.Attribute(XName.Get("lowerLimit"));
                XAttribute maxFreqAttr = curFreqRangeElem.Attribute(XName.Get("upperLimit"));

                // The explicit XAttribute-to-double conversions parse with invariant culture and
                // throw ArgumentNullException when lowerLimit or upperLimit is missing, which
                // fails the whole FrequencyRanges element.
                var freqRangeDependencies = new FrequencyRangeDependencies((System.Double)minFreqAttr,
                  (System.Double)maxFreqAttr);
                retList.Add(ProcessFrequencyRangeDependency(curFreqRangeElem, freqRangeDependencies));
            }

            return retList;
        }

        private static FrequencyRangeDependencies ProcessFrequencyRangeDependency(XElement elem, FrequencyRangeDependencies freqRangeDependencies)
        {
            // A range element without children gets one all-null dependency, which matches every
            // query.
            if (!elem.HasElements)
            {
                freqRangeDependencies.Dependencies.Add(Tuple.Create<ResponseType?, CurveType?, StimuliType?, string>(null, null, null, null));
            }
            // Only Dependency children count; a range whose children all have other names gets no
            // dependency and never matches.
            foreach (XElement curFreqRangeDependencyElem in elem.Elements(XName.Get("Dependency")))
            {
                // Nullable lists become a single null when the attribute is absent, so an omitted
                // type acts as a wildcard in the cross product.
                List<ResponseType?> responseTypes = ParseAttributeToEnumList<ResponseType?>(curFreqRangeDependencyElem, "responseType");
                List<CurveType?> curveTypes = ParseAttributeToEnumList<CurveType?>(curFreqRangeDependencyElem, "curveType");
                List<StimuliType?> stimuliTypes = ParseAttributeToEnumList<StimuliType?>(curFreqRangeDependencyElem, "stimuliType");
                // The rationale is kept as raw regex text, or null for any rationale.
                string rationaleTypes = curFreqRangeDependencyElem.Attribute(XName.Get("rationaleType"))?.Value;

                // Adds one tuple per combination. Example: two response type names a and b, no
                // curveType and one stimulus s give (a, null, s, r) and (b, null, s, r).
                responseTypes.SelectMany(l1 => curveTypes, (l1, l2) => new { l1, l2 })
                             .SelectMany(a => stimuliTypes, (a, l3) => new { a.l1, a.l2, l3 })
                             .ForEach(n =>
                                                    freqRangeDependencies.Dependencies.Add(Tuple.Create(n.l1, n.l2, n.l3, rationaleTypes)));
            }
            return freqRangeDependencies;
        }

        /// <summary>
        /// The count attribute must equal the number of values. Any mismatch or bad value throws
        /// ArgumentException, so the declaration's fallback can take over.
        /// </summary>
        static List<T> ParseList<T>(XElement listElement)
        {
            XAttribute countAttr = listElement.Attribute(XName.Get("count"));
            int elemCount = 0;
            if (countAttr == null || string.IsNullOrEmpty(countAttr.Value) || !int.TryParse(countAttr.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out elemCount))
            {
                throw new ArgumentException("Invalid attribute '{2}'");
            }

            // Only spaces and line feeds separate values; trailing carriage returns still parse,
            // because NumberStyles.Number allows surrounding white space.
            string[] valuesStr = listElement.Value.Split(new char[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            // Example: count="3" with text "250 500 1000 2000" gives 4 tokens and throws.
            if (valuesStr.Count() != elemCount)
            {
                throw new ArgumentException("{1} value count is not equal to {2}");
            }

            List<T> retList = new List<T>(elemCount);
            foreach (string value in valuesStr)
            {
                // NumberStyles.Number accepts a sign, a decimal point and thousands separators but
                // no exponent, so "1e3" fails while "1,000" reads as 1000.
                if (typeof(T) == typeof(double))
                {
                    double valueDouble = 0.0;
                    if (!double.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out valueDouble))
                    {
                        throw new ArgumentException("{1} contains invalid values");
                    }
                    retList.Add((T)(object)valueDouble);
                }
                else
                {
                    // Any other T is treated as an enum; Enum.Parse throws ArgumentException for
                    // unknown names.
                    T valueT = (T)Enum.Parse(typeof(T), value);
                    retList.Add(valueT);
                }
            }

            return retList;
        }

        /// <summary>
        /// Turns space-separated enum names into a list. For a nullable T1 the underlying enum is
        /// parsed, and an absent or empty attribute yields a single null entry; for a plain enum it
        /// yields an empty list.
        /// </summary>
        static List<T1> ParseAttributeToEnumList<T1>(XElement el, string attributeName)
        {
            string[] strings = (el.Attribute(XName.Get(attributeName)) == null) ? Array.Empty<string>() : el.Attribute(XName.Get(attributeName)).Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<T1> someTypes = new List<T1>();
            strings.ForEach(str =>
            {
                var retVal = Nullable.GetUnderlyingType(typeof(T1));
                if (retVal != null)
                {
                    someTypes.Add((T1)Enum.Parse(retVal, str));
                }
                else
                {
                    someTypes.Add((T1)Enum.Parse(typeof(T1), str));
                }
            });

            // The single null lets callers use the list as a wildcard in cross products instead of
            // producing no combinations.
            if (null != Nullable.GetUnderlyingType(typeof(T1)))
            {
                if (!someTypes.Any())
                {
                    someTypes.Add(default(T1));
                }
            }

            return someTypes;
        }

        /// <summary>
        /// Parses predefined signal on the resulting curve level for some simulation
        /// response types.
        /// </summary>
        /// <param name="xElements">The level group elements.</param>
        /// <param name="childTag">The tag of the level elements.</param>
        /// <param name="commonArgs">The common parser arguments.</param>
        /// <returns>Returns the level and its description for each curve key.</returns>
        static Dictionary<Tuple<CurveType, ResponseMetaType, StimuliType?>, Tuple<double, string>> ParsePredefinedSimulationLevel(IEnumerable<XElement> xElements, string childTag, XmlElementParserCommonArgs commonArgs)
        {
            var xmlTagChildName = childTag;
            // A duplicate key makes Dictionary.Add throw ArgumentException, which the handler
            // below catches.
            var retDict = new Dictionary<Tuple<CurveType, ResponseMetaType, StimuliType?>, Tuple<double, string>>();

            // The catch sits outside both loops, so the first bad entry ends parsing of this level
            // kind and returns the entries read so far.
            try
            {
                foreach (XElement xElemInputLevels in xElements)
                {
                    foreach (XElement xElemInputLevel in xElemInputLevels.Elements(XName.Get(xmlTagChildName)))
                    {
                        // Stays null when the attribute is missing or invalid; an invalid name is
                        // logged, and the level then applies to every stimulus.
                        StimuliType? stimuliType = null;
                        try
                        {
                            XAttribute stimuliTypeAttribute = xElemInputLevel.Attribute(XName.Get("StimuliType"));
                            if (stimuliTypeAttribute != null)
                            {
                                stimuliType = (StimuliType)Enum.Parse(typeof(StimuliType), stimuliTypeAttribute.Value);
                            }
                        }
                        catch (Exception error)
                        {
                            commonArgs.Logger.Error(error.Message + xmlTagChildName + "StimuliType");
                        }

                        // Description and CurveType sit on each level element, and
                        // ResponseMetaType on the enclosing group. A missing attribute throws
                        // NullReferenceException, which the filter below does not catch, so it
                        // reaches the table walk.
                        string comment = xElemInputLevel.Attribute(XName.Get("Description")).Value;
                        CurveType curveType = (CurveType)Enum.Parse(typeof(CurveType), xElemInputLevel.Attribute(XName.Get("CurveType")).Value);
                        ResponseMetaType responseMetaType = (ResponseMetaType)Enum.Parse(typeof(ResponseMetaType), xElemInputLevels.Attribute(XName.Get("ResponseMetaType")).Value);
                        // The element text is the level, parsed with invariant culture.
                        double value = double.Parse(xElemInputLevel.Value, CultureInfo.InvariantCulture);

                        retDict.Add(Tuple.Create(curveType, responseMetaType, stimuliType), Tuple.Create(value, comment));
                    }
                }
            }
            catch (Exception error) when (error is ArgumentException || error is FormatException)
            {
                commonArgs.Logger.Warn(
                    error.Message + " -> Empty simInpLevels and/or offsetLevels!");
            }

            return retDict;
        }

        /// <summary>
        /// Replaces AcousticalResultNames with a new list built from the valid AcousticalResultName
        /// children; invalid ones are logged and dropped.
        /// </summary>
        static void ParseAcousticalResultNames(XElement resultNamesElem, ConfigurationDataIndependent config, XmlElementParserCommonArgs commonArgs)
        {
            var resultList = new List<AcousticalResultNameConfig>();
            // Counts every child, valid or not, so the warning index is the child's position.
            int confIdx = 0;
            foreach (XElement curResultName in resultNamesElem.Elements(XName.Get("AcousticalResultName")))
            {
                var resultConfig = new AcousticalResultNameConfig()
                {
                    responseMetaTypes = new List<ResponseMetaType>(),
                    curveTypes = new List<CurveType>(),
                    resultingGainName = 0,
                    resultingOutputName = 0
                };

                try
                {
                    XAttribute responseTypeAttribute = curResultName.Attribute(XName.Get("responseMetaTypePattern"));
                    XAttribute curveTypeAttribute = curResultName.Attribute(XName.Get("curveTypePattern"));
                    XAttribute resultingGainNameAttribute = curResultName.Attribute(XName.Get("gainName"));
                    XAttribute resultingOutputNameAttribute = curResultName.Attribute(XName.Get("outputName"));

                    // Both patterns are required here, unlike smoothing, where
                    // responseMetaTypePattern is optional.
                    if (responseTypeAttribute == null || curveTypeAttribute == null)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Missing argument {0} or {1}", "responseMetaTypePattern", "curveTypePattern"));
                    }

                    if (resultingGainNameAttribute != null)
                    {
                        resultConfig.resultingGainName = (AcousticalTransferFunctionName)
                            Enum.Parse(typeof(AcousticalTransferFunctionName), resultingGainNameAttribute.Value);
                    }

                    if (resultingOutputNameAttribute != null)
                    {
                        resultConfig.resultingOutputName = (AcousticalSignalName)
                            Enum.Parse(typeof(AcousticalSignalName), resultingOutputNameAttribute.Value);
                    }

                    // At most one name may be set, and 0 means not given. Giving neither is
                    // accepted and yields an entry with both names 0.
                    if (resultConfig.resultingGainName != 0 && resultConfig.resultingOutputName != 0)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Only one of {0} or {1} attribute is allowed", "gainName", "outputName"));
                    }

                    // Unanchored regex against every enum name, as in ParseSmoothing. A pattern
                    // that matches nothing leaves an empty list, which the lookup treats as any
                    // value.
                    foreach (string responseTypeName in Enum.GetNames(typeof(ResponseMetaType)))
                    {
                        if (Regex.Match(responseTypeName, responseTypeAttribute.Value).Success)
                        {
                            resultConfig.responseMetaTypes.Add((ResponseMetaType)Enum.Parse(typeof(ResponseMetaType), responseTypeName));
                        }
                    }

                    foreach (string curveTypeName in Enum.GetNames(typeof(CurveType)))
                    {
                        if (Regex.Match(curveTypeName, curveTypeAttribute.Value).Success)
                        {
                            resultConfig.curveTypes.Add((CurveType)Enum.Parse(typeof(CurveType), curveTypeName));
                        }
                    }

                    resultList.Add(resultConfig);
                }
                catch (Exception error)
                {
                    commonArgs.Logger.Warn(
                    string.Format(CultureInfo.InvariantCulture, "Invalid configuration element {0}[{1}] -> ignore it ({2})",
                                  ("AcousticalResultName"), confIdx, error.Message));
                }

                ++confIdx;
            }

            config.AcousticalResultNames = resultList;
        }

        /// <summary>
        /// Adds one (regex, change type) pair per element. The element may repeat any number of
        /// times and, being dependent, is parsed only for instruments whose match attribute
        /// applies.
        /// </summary>
        static void ParseKneepointChangeType(XElement elem, ConfigurationDataDependent config, XmlElementParserCommonArgs commonArgs)
        {
            XAttribute ratioAttr = elem.Attribute(XName.Get("rationaleNamePattern"));

            // This check only logs and the method goes on. A missing pattern then throws when the
            // Regex is built, so the table walk logs the error and no entry is added. An empty
            // pattern is kept and matches every rationale.
            if (ratioAttr == null || string.IsNullOrEmpty(ratioAttr.Value))
            {
                commonArgs.Logger.Warn(
                    string.Format(CultureInfo.InvariantCulture, "Missing or empty attribute '{0}' on tag '{1}' -> ignore element!",
                                  ("rationaleNamePattern"), elem.Name));
            }

            XAttribute ctAttr = elem.Attribute(XName.Get("changeType"));

            if (ctAttr == null || string.IsNullOrEmpty(ctAttr.Value))
            {
                commonArgs.Logger.Warn(
                    string.Format(CultureInfo.InvariantCulture, "Missing or empty attribute '{0}' on tag '{1}' -> ignore element!",
                                  ("changeType"), elem.Name));
            }

            // An unknown changeType name leaves NoChange, and the entry is still added with it.
            var ct = ChangeKneepointType.NoChange;
            try
            {
                ct = (ChangeKneepointType)Enum.Parse(typeof(ChangeKneepointType), ctAttr.Value);
            }
            catch (Exception)
            {
                commonArgs.Logger.Warn(
                    string.Format(CultureInfo.InvariantCulture, "Invalid attribute '{0}'value '{2}' on tag '{1}' -> ignore element!",
                                  ("changeType"), elem.Name, (ctAttr.Value != null ? ctAttr.Value : "")));
            }

            // The Regex is built without options, so matching is case-sensitive.
            config.KneepointChangeTypes.Add(new Tuple<Regex, ChangeKneepointType>(new Regex(ratioAttr.Value), ct));
        }
        #endregion Parsing

        /// <summary>
        /// Lookup behind the FVM match function: joins group and name with a dot and returns the
        /// instrument's variant for that key. Example: group X and name Y read the variant key X.Y.
        /// </summary>
        private string GetMatchPropertyVariability(string group, string name, object customArgument)
        {
            // Expects the custom argument to be the instrument that the match evaluation received.
            var instrument = customArgument as HipcConfiguration;
            return variabilityModel.GetVariant(
                        instrument.ToHearingDeviceConfiguration(),
                        string.Format(CultureInfo.InvariantCulture, "{0}.{1}", group, name));
        }

        #region CachedConfigurationData

        /// <summary>
        /// One instance per configuration object, filled during Initialize and read by the query
        /// methods.
        /// </summary>
        class ConfigurationDataIndependent
        {
            public List<double> FreqsDefault { get; set; }
            public List<double> InpLevelGridDefault { get; set; }
            public PredefLevels[] PredefLevels { get; set; }

            public Dictionary<CurveType, int> CurveTypeToSmootingWindowMap { get; private set; } = new Dictionary<CurveType, int>();

            public List<StimuliType> BroadBandGridStimuliTypeBlackList { get; set; } = new List<StimuliType>();
            public List<ResponseMetaType> BroadBandGridResponseMetaTypeBlackList { get; set; } = new List<ResponseMetaType>();
            public List<CurveType> BroadBandGridCurveTypeBlackList { get; private set; } = new List<CurveType>();

            /// <summary>
            /// Binds StimuliTypes to the constants keys of their broadband spectra.
            /// </summary>
            public Dictionary<StimuliType, string> StimulusToConfigKey { get; private set; } = new Dictionary<StimuliType, string>();

            /// <summary>
            /// Null until CurveCalculatorNames is parsed, since it has no initializer.
            /// </summary>
            public List<string> CurveCalculatorNames { get; set; }

            /// <summary>
            /// Null until the FrequencyRanges element parses successfully.
            /// </summary>
            public List<FrequencyRangeDependencies> FrequencyRangesWithDependencies { get; set; }

            public List<AcousticalResultNameConfig> AcousticalResultNames { get; set; } = new List<AcousticalResultNameConfig>();

            public List<SmoothingConfiguration> SmoothingConfigurations { get; } = new List<SmoothingConfiguration>();

            /// <summary>
            /// Mutated by the FrequencyLowering children, or replaced by their fallback.
            /// </summary>
            public FrequencyLowering FrequencyLowering { get; set; } = new FrequencyLowering();

        }

        /// <summary>
        /// Per-product-model data, created by the cache and filled by one instrument pass.
        /// </summary>
        class ConfigurationDataDependent
        {
            public List<StimuliType> NeedsTargetShaping { get; private set; } = new List<StimuliType>();

            /// <summary>
            /// Kept in element order, so GetChangeKneepointType returns the first matching pattern.
            /// </summary>
            public List<Tuple<Regex, ChangeKneepointType>> KneepointChangeTypes { get; private set; } = new List<Tuple<Regex, ChangeKneepointType>>();


        }

        /// <summary>
        /// configuration data dependent of the used instruments.
        /// </summary>
        class ConfigurationDataCacheItem
        {
            public ConfigurationDataDependent Configuration { get; set; }
            /// <summary>
            /// Number of cache hits since the entry was inserted; eviction removes the entry with
            /// the lowest count.
            /// </summary>
            public int AccessCount { get; set; }
        }

        /// <summary>
        /// Configuration driven by the instrument product model.
        /// </summary>
        class ConfigurationDataDependentCache
        {
            #region Fields

            /// <summary>
            /// At most this many product models are cached; adding one more evicts the least-hit
            /// entry.
            /// </summary>
            private const int MaxDependentConfigurationDataCacheSize = 10;

            /// <summary>
            /// Keyed by the product model string only. Instruments with the same product model
            /// therefore share one parsed configuration, whose match attributes were evaluated for
            /// the instrument that was stored first.
            /// </summary>
            private readonly Dictionary<string, ConfigurationDataCacheItem> configDataDependent =
                new Dictionary<string, ConfigurationDataCacheItem>(MaxDependentConfigurationDataCacheSize);

            /// <summary>
            /// Callback into ParseConfiguration that fills a new ConfigurationDataDependent for an
            /// instrument.
            /// </summary>
            private readonly Action<HipcConfiguration, ConfigurationDataDependent> actParseConfiguration;
            private readonly ILogging logger;

            #endregion Fields

            #region CTors

            public ConfigurationDataDependentCache(
                Action<HipcConfiguration, ConfigurationDataDependent> parseConfiguration, ILogging logger)
            {
                actParseConfiguration = parseConfiguration;
                this.logger = logger;
            }

            #endregion CTors

            #region Methods

            /// <summary>
            /// Returns the cached data for the instrument's product model, or parses it. The lock
            /// is held only for lookup and insertion, and the parse runs outside it. Two threads
            /// missing the same model may therefore both parse; the first to insert is stored, and
            /// each returns its own result.
            /// </summary>
            public ConfigurationDataDependent Get(HipcConfiguration instrument)
            {
                string productModel = instrument.ProductModel();

                ConfigurationDataDependent configDataReturn = null;

                lock (configDataDependent)
                {
                    if (configDataDependent.ContainsKey(productModel))
                    {
                        var cacheItem = configDataDependent[productModel];
                        // Each hit raises the count that protects an entry from eviction.
                        cacheItem.AccessCount++;
                        configDataReturn = cacheItem.Configuration;
                        logger?.Debug(FormattableString.Invariant($"Dependent configuration data for instrument {productModel} in cache, hash: {configDataReturn.GetHashCode()}"));
                    }
                }

                // Cache miss: parse into a fresh object.
                if (configDataReturn == null)
                {
                    logger?.Debug(FormattableString.Invariant($"Dependent configuration data for instrument {productModel} NOT in cash -> start parsing"));
                    configDataReturn = new ConfigurationDataDependent();
                    actParseConfiguration(instrument, configDataReturn);
                    logger?.Debug(FormattableString.Invariant($"Dependent configuration data for instrument {productModel} NOT in cash -> parsing done, hash: {configDataReturn.GetHashCode()}"));
                }
                else
                {
                    logger?.Debug(FormattableString.Invariant($"Dependent configuration data for instrument {productModel} in cache, hash: {configDataReturn.GetHashCode()}"));
                }

                lock (configDataDependent)
                {
                    // Checked again because another thread may have inserted the same model while
                    // this one was parsing.
                    if (!configDataDependent.ContainsKey(productModel))
                    {
                        // Eviction happens only when the cache is full and the model is new.
                        if (configDataDependent.Count == MaxDependentConfigurationDataCacheSize)
                        {
                            var maxAccessCount = int.MaxValue;
                            var keyToRemove = "";

                            // Picks the entry with the smallest AccessCount; on ties the first in
                            // enumeration wins, because the comparison is strict. Example: counts
                            // A=3, B=0, C=5 remove B. New entries start at 0, so until they get
                            // hits they are among the first candidates for the next eviction.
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

                        // A new entry starts with AccessCount 0; the miss that created it is not
                        // counted.
                        configDataDependent.Add(productModel,
                                                new ConfigurationDataCacheItem()
                                                {
                                                    Configuration = configDataReturn,
                                                    AccessCount = 0
                                                }
                            );
                    }
                }

                return configDataReturn;
            }

            #endregion Methods
        }

        /// <summary>
        /// Result of one AcousticalResultName element; an empty type list matches any value, and a
        /// name of 0 means not set.
        /// </summary>
        class AcousticalResultNameConfig
        {
            public List<ResponseMetaType> responseMetaTypes;
            public List<CurveType> curveTypes;
            public AcousticalTransferFunctionName resultingGainName;
            public AcousticalSignalName resultingOutputName;

        }

        /// <summary>
        /// Result of one smoothing child; smoothingData is a SmoothingDataMovingAverage for the
        /// MovingAverage type and a plain SmoothingData otherwise.
        /// </summary>
        class SmoothingConfiguration
        {
            public List<ResponseMetaType> responseMetaTypes;
            public List<CurveType> curveTypes;
            public SmoothingData smoothingData;

        }

        /// <summary>
        /// One range with the type combinations it applies to; a null FrequencyRange means the
        /// range is automatic.
        /// </summary>
        class FrequencyRangeDependencies
        {
            public List<Tuple<ResponseType?, CurveType?, StimuliType?, string>> Dependencies { get; set; }
            public FrequencyRange FrequencyRange { get; set; }

            /// <summary>
            /// Explicit range built from the lowerLimit and upperLimit attributes.
            /// </summary>
            public FrequencyRangeDependencies(double lowerLimit, double upperLimit)
            {
                Dependencies = new List<Tuple<ResponseType?, CurveType?, StimuliType?, string>>();
                this.FrequencyRange = new FrequencyRange() { LowerLimit = lowerLimit, UpperLimit = upperLimit };
            }

            /// <summary>
            /// Automatic range: no limits, so FrequencyRange stays null.
            /// </summary>
            public FrequencyRangeDependencies()
            {
                Dependencies = new List<Tuple<ResponseType?, CurveType?, StimuliType?, string>>();
                this.FrequencyRange = null;
            }
        }

        #endregion

        #region ExportFactories

        /// <summary>
        /// Factory delegate through which the composition container creates new, non-singleton
        /// instances for given parameters; each instance parses its configuration when constructed.
        /// </summary>
        [ImportingFactory]
        public delegate ResponseEngineConfigurationXml Factory(ResponseEngineConfigurationXmlParameters parameters);

        #endregion ExportFactories
    }
}
