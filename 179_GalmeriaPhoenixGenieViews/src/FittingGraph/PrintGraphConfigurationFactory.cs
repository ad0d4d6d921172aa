/*
 * Builds the graph configuration used when printing, based on the stored print preferences for one
 * program slot. Create reads the "CurveType" option group the graph selector manager offers for
 * this configuration and program, then reads the preferred print graph category and technical
 * curve type and maps them to a graph type. If that graph type is not among the offered options,
 * the category, curve type and graph type all fall back together. The category and curve type pair
 * then drives the private helpers that fill target visibility, coupler, input levels, signal type
 * and audiological curves. Fields that depend on the finished configuration are set last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.Preferences.Enums;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Configuration factory for configuring print views.
    /// </summary>
    public class PrintGraphConfigurationFactory : DefaultGraphConfigurationFactory
    {
        /// <summary>
        /// Serves two purposes: it is the Id of the option group looked for among the selector's
        /// options, and it is the preference element under which the technical curve type is
        /// stored.
        /// </summary>
        private const string GraphSelectorOptionGroupCurveTypeId = "CurveType";

        /// <summary>
        /// Kept in addition to being passed to the base class, because Create needs it to query the
        /// possible options.
        /// </summary>
        private readonly string configurationId;
        private readonly ProgramSlot programSlot;
        /// <summary>
        /// Resolved only when first used, which happens inside Create and its helpers. Construction
        /// itself touches no preferences.
        /// </summary>
        private readonly Lazy<IPreferenceManager> preferenceManager;

        /// <summary>
        /// Construct a new <see cref="PrintGraphConfigurationFactory"/> instance.
        /// </summary>
        /// <param name="configurationId">The ID for the graph configuration.</param>
        /// <param name="programSlot">Selected program.</param>
        /// <param name="graphSelectorManager">The graph selector manager.</param>
        /// <param name="preferenceManager">The preference manager.</param>
        public PrintGraphConfigurationFactory(string configurationId,
                                              ProgramSlot programSlot,
                                              Lazy<IPreferenceManager> preferenceManager,
                                              Lazy<IGraphSelectorManager> graphSelectorManager):
            base(graphSelectorManager, configurationId)
        {
            this.configurationId = configurationId;
            this.programSlot = programSlot;
            this.preferenceManager = preferenceManager;
        }

        /// <inheritdoc />
        public override GraphConfiguration Create(string locale)
        {
            // FirstOrDefault yields null when no group has the Id "CurveType". This is handled on
            // the next line.
            var curveTypeOptionGroup = GraphSelectorManager.Value.GetPossibleOptions(configurationId, programSlot)
                                                           .FirstOrDefault(x => x.Id == GraphSelectorOptionGroupCurveTypeId);
            // With no curve-type group the list is empty. All() on an empty list is true, so the
            // check below always takes the fallback path.
            var graphSelectorOptions = curveTypeOptionGroup?.Options ?? new List<GraphSelectorOption>();

            var printGraphCategory = preferenceManager.Value
                                                      .GetPreference<PrintGraphCategory>(new PreferencePath
                                                       {
                                                           Category = "Print",
                                                           Element = "GraphCategory"
                                                       });
            var curveType = preferenceManager.Value
                                             .GetPreference<PrintTechnicalCurveType>(new PreferencePath
                                              {
                                                  Category = "Print",
                                                  Element = GraphSelectorOptionGroupCurveTypeId,
                                                  Instance = "TechnicalView"
                                              });

            // Example: category TechnicalView with curve type Output2cc maps to
            // GraphType.CouplerOutput.
            var graphType = ToGraphType(printGraphCategory, curveType);
            // Option Ids are compared with the enum member name of the graph type. Continuing the
            // example, unless an option with Id "CouplerOutput" is offered, the fallback branch
            // runs.
            if (graphSelectorOptions.All(x => x.Id != graphType.ToString()))
            {
                // All three values are replaced together so the helpers below receive a category
                // and curve type that agree with each other. The virtual fallbacks are given the
                // current values, but the base implementations ignore them.
                graphType = FallbackGraphType(graphType);
                printGraphCategory = FallbackPrintGraphCategory(printGraphCategory);
                curveType = FallbackCurveType(curveType);
            }


            // Feedback curves and the microphone-muted indicator are always off for print, and a
            // single frequency of 1000 is always used. The label resolver turns a signal type c
            // into the resource key "String.Graph.Options.{c}.Label" and looks it up for the
            // locale passed to Create.
            var graphConfiguration = new GraphConfiguration
                                     {
                                         GraphType = graphType,
                                         ShowFeedback = false,
                                         ShowPreviousFeedback = false,
                                         ShowTarget = ShouldShowTarget(printGraphCategory, curveType),
                                         CouplerType = ToCouplerType(curveType),
                                         Frequencies = new[] { 1000d },
                                         InputLevels = GetInputLevels(printGraphCategory, curveType),
                                         SignalType = GetSignalType(printGraphCategory, curveType),
                                         AudiologicalCurves = GetAudiologicalCurves(printGraphCategory),
                                         Program = programSlot,
                                         IsMicrophoneMutedIndicatorSupported = false,
                                         SignalTypeLabelResolver = c => $"String.Graph.Options.{c}.Label".GetString(locale),
                                         ShowSignalTypeLabel = true,
                                     };

            // Queried with the graph type after any fallback, so the supported curve types match
            // what is actually drawn.
            graphConfiguration.SupportedCurveTypes = GraphSelectorManager.Value.GetSupportedCurveTypes(graphConfiguration.GraphType);
            graphConfiguration.BroadbandResolution = preferenceManager.Value.GetPreference<BroadbandResolution>(GraphPreferencePaths.BroadbandResolutionPath);
            // The title and y-unit keys are computed from the populated configuration object. For
            // that reason they are set only after every other property.
            graphConfiguration.GraphTitleKey = GetGraphTitleKey(graphConfiguration);

            graphConfiguration.GraphYUnitKey = GetGraphYUnitKey(graphConfiguration);
            return graphConfiguration;
        }

        /// <summary>
        /// The fallback graph type, if the selected graph type is obsolete, e.g. in case of a former selected FU-case which got unavailable
        /// </summary>
        /// <remarks>
        /// The used graph type does not really matter, as we leave the graph category and the curve type that is printed
        /// This way the graph type is not directly printed. It is an odd structure, but it works
        /// </remarks>
        /// <param name="graphType">The current graph type which should no longer be used</param>
        /// <returns>The new fallback graph type</returns>
        protected virtual GraphType FallbackGraphType(GraphType graphType)
        {
            // The three base fallbacks are meant to agree: TechnicalView with
            // InsertionGainTargetAndSimulated maps through ToGraphType to InsertionGain, the same
            // value returned here. An override of one should keep that mapping intact.
            return GraphType.InsertionGain;
        }

        /// <summary>
        /// Fallback for print graph category if selected graph category is unavailable, e.g. because the FU case got obsolete
        /// </summary>
        /// <param name="printGraphCategory">The current category</param>
        /// <returns>The new fallback category</returns>
        protected virtual PrintGraphCategory FallbackPrintGraphCategory(PrintGraphCategory printGraphCategory)
        {
             return PrintGraphCategory.TechnicalView;
        }

        /// <summary>
        /// Fallback for curve type if selected graph type is unavailable, e.g. because the FU case got obsolete
        /// </summary>
        /// <param name="curveType">The current selected curve type/ FU-case</param>
        /// <returns>The fallback FU case</returns>
        protected virtual PrintTechnicalCurveType FallbackCurveType(PrintTechnicalCurveType curveType)
        {
            return PrintTechnicalCurveType.InsertionGainTargetAndSimulated;
        }

        /// <summary>
        /// Reads the input spectrum from the print preferences. The element and instance depend on
        /// the category and, for the technical view, on the curve type. An Undefined category
        /// returns SignalType.Undefined without reading any preference.
        /// </summary>
        private SignalType GetSignalType(PrintGraphCategory printGraphCategory, PrintTechnicalCurveType curveType)
        {
            if (printGraphCategory == PrintGraphCategory.Undefined)
                return SignalType.Undefined;

            // SPLogram and FLogram each have their own element name. The instance is equal to the
            // category name.
            if (printGraphCategory == PrintGraphCategory.SPLogram)
            {
                return preferenceManager.Value.GetPreference<SignalType>(new PreferencePath
                 {
                     Category = "Print",
                     Element = "SPLogram.InputSpectrum",
                     Instance = "SPLogram"
                 });
            }

            if (printGraphCategory == PrintGraphCategory.FLogram)
            {
                return preferenceManager.Value.GetPreference<SignalType>(new PreferencePath
                 {
                     Category = "Print",
                     Element = "FLogram.InputSpectrum",
                     Instance = "FLogram"
                 });
            }

            // AudiologicalView and TechnicalView share the element "InputSpectrum" and differ only
            // by instance. Any other category reads it with a null instance.
            string instance = null;
            if (printGraphCategory == PrintGraphCategory.AudiologicalView)
            {
                instance = "AudiologicalView";
            }
            else if (printGraphCategory == PrintGraphCategory.TechnicalView)
            {
                // All five input/output curve types share one stored spectrum,
                // "InputOutputCurves". The remaining technical curve types use "TechnicalView".
                if (curveType == PrintTechnicalCurveType.InputOutputInSitu ||
                    curveType == PrintTechnicalCurveType.InputOutput2cc ||
                    curveType == PrintTechnicalCurveType.InputOutputIEC711 ||
                    curveType == PrintTechnicalCurveType.InputOutputHead ||
                    curveType == PrintTechnicalCurveType.InputOutputSkull)
                {
                    instance = "InputOutputCurves";
                }
                else
                {
                    instance = "TechnicalView";
                }
            }

            return preferenceManager.Value.GetPreference<SignalType>(new PreferencePath
             {
                 Category = "Print",
                 Element = "InputSpectrum",
                 Instance = instance
             });
        }

        /// <summary>
        /// The curves drawn on the audiological graph types. TechnicalView and any other category
        /// get null rather than an empty sequence.
        /// </summary>
        private static IEnumerable<AudiologicalCurve> GetAudiologicalCurves(PrintGraphCategory printGraphCategory)
        {
            switch (printGraphCategory)
            {
                case PrintGraphCategory.AudiologicalView:
                    return new[] { AudiologicalCurve.Output };

                case PrintGraphCategory.SPLogram:
                    return new[]
                           {
                               AudiologicalCurve.AidedSpectrum,
                               AudiologicalCurve.UnaidedSpectrum,
                               AudiologicalCurve.MPO
                           };
                case PrintGraphCategory.FLogram:
                    return new[] { AudiologicalCurve.AidedSpectrum, AudiologicalCurve.MPO };

                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the input levels for the graph. A null result means no levels are set.
        /// </summary>
        private IEnumerable<double> GetInputLevels(PrintGraphCategory printGraphCategory, PrintTechnicalCurveType curveType)
        {
            if (printGraphCategory == PrintGraphCategory.SPLogram)
            {
                // Calls GetSignalType again, which re-reads the spectrum preference. Loud speech
                // pins the level to 75 and ignores the stored level.
                if (GetSignalType(printGraphCategory, curveType) == SignalType.LoudSpeech)
                {
                    return new[] { 75d };
                }

                // A single stored integer becomes a one-element list. For example, a stored 65
                // gives { 65.0 }.
                var inputLevel = preferenceManager.Value.GetPreference<int>(new PreferencePath
                                                                             {
                                                                                 Category = "Print",
                                                                                 Element = "SPLogram.InputLevel",
                                                                             });

                return new double[] { inputLevel };
            }

            if (printGraphCategory == PrintGraphCategory.FLogram)
            {
                if (GetSignalType(printGraphCategory, curveType) == SignalType.LoudSpeech)
                {
                    return new[] { 75d };
                }

                var inputLevel = preferenceManager.Value.GetPreference<int>(new PreferencePath
                                                                             {
                                                                                 Category = "Print",
                                                                                 Element = "FLogram.InputLevel",
                                                                             });

                return new double[] { inputLevel };
            }

            if (printGraphCategory == PrintGraphCategory.TechnicalView)
            {
                // The same five input/output curve types as in GetSignalType. For these, no input
                // levels are set.
                if (curveType == PrintTechnicalCurveType.InputOutput2cc ||
                    curveType == PrintTechnicalCurveType.InputOutputIEC711 ||
                    curveType == PrintTechnicalCurveType.InputOutputInSitu ||
                    curveType == PrintTechnicalCurveType.InputOutputHead ||
                    curveType == PrintTechnicalCurveType.InputOutputSkull)
                {
                    return null;
                }

                // The technical view stores several levels as an int array. For example, { 50, 65,
                // 80 } becomes 50.0, 65.0, 80.0. Select is lazy, so the conversion happens when
                // the sequence is enumerated.
                var inputLevels = preferenceManager.Value.GetPreference<int[]>(new PreferencePath
                                                                                {
                                                                                    Category = "Print",
                                                                                    Element = "TechnicalView.InputLevel",
                                                                                });
                return inputLevels == null ? null : inputLevels.Select(Convert.ToDouble);
            }

            return null;
        }

        /// <summary>
        /// Only the IEC711 curve types select IEC60318_4. The explicit 2cc cases return the same
        /// value as the default, which also covers insertion gain, in-situ, head and skull types.
        /// </summary>
        private static CouplerType ToCouplerType(PrintTechnicalCurveType curveType)
        {
            switch (curveType)
            {
                case PrintTechnicalCurveType.Gain2ccTargetAndSimulated:
                case PrintTechnicalCurveType.Gain2ccSimulated:
                case PrintTechnicalCurveType.Output2cc:
                case PrintTechnicalCurveType.InputOutput2cc:
                    return CouplerType.B_AA0159;

                case PrintTechnicalCurveType.GainIEC711:
                case PrintTechnicalCurveType.OutputIEC711:
                case PrintTechnicalCurveType.InputOutputIEC711:
                    return CouplerType.IEC60318_4;

                default:
                    return CouplerType.B_AA0159;
            }
        }

        /// <summary>
        /// Undefined and any unlisted category map to InsertionGain, the same graph type used as
        /// the fallback in Create.
        /// </summary>
        private static GraphType ToGraphType(PrintGraphCategory printGraphCategory, PrintTechnicalCurveType curveType)
        {
            switch (printGraphCategory)
            {
                case PrintGraphCategory.AudiologicalView:
                    return GraphType.AudiologicalView;

                case PrintGraphCategory.SPLogram:
                    return GraphType.SPLogram;

                case PrintGraphCategory.FLogram:
                    return GraphType.FLogram;

                case PrintGraphCategory.TechnicalView:
                    return ToTechnicalGraphType(curveType);

                default:
                    return GraphType.InsertionGain;
            }
        }

        /// <summary>
        /// Simulated and TargetAndSimulated variants of the same measurement share one graph type.
        /// That difference is carried only by ShouldShowTarget. Unlisted curve types map to
        /// InsertionGain.
        /// </summary>
        private static GraphType ToTechnicalGraphType(PrintTechnicalCurveType curveType)
        {
            switch (curveType)
            {
                case PrintTechnicalCurveType.InsertionGainTargetAndSimulated:
                case PrintTechnicalCurveType.InsertionGainSimulated:
                    return GraphType.InsertionGain;

                case PrintTechnicalCurveType.Gain2ccTargetAndSimulated:
                case PrintTechnicalCurveType.Gain2ccSimulated:
                case PrintTechnicalCurveType.GainIEC711:
                    return GraphType.CouplerGain;

                case PrintTechnicalCurveType.OutputInSituTargetAndSimulated:
                case PrintTechnicalCurveType.OutputInSituSimulated:
                    return GraphType.InSituOutput;

                case PrintTechnicalCurveType.Output2cc:
                case PrintTechnicalCurveType.OutputIEC711:
                    return GraphType.CouplerOutput;

                case PrintTechnicalCurveType.InputOutputInSitu:
                    return GraphType.InSituInputOutput;

                case PrintTechnicalCurveType.InputOutput2cc:
                case PrintTechnicalCurveType.InputOutputIEC711:
                    return GraphType.CouplerInputOutput;

                case PrintTechnicalCurveType.HeadGainSimulated:
                case PrintTechnicalCurveType.HeadGainTargetAndSimulated:
                    return GraphType.HeadGain;

                case PrintTechnicalCurveType.OutputHeadSimulated:
                case PrintTechnicalCurveType.OutputHeadTargetAndSimulated:
                    return GraphType.HeadOutput;

                case PrintTechnicalCurveType.InputOutputHead:
                    return GraphType.HeadInputOutput;

                case PrintTechnicalCurveType.GainSkullSimulated:
                case PrintTechnicalCurveType.GainSkullTargetAndSimulated:
                    return GraphType.SkullGain;

                case PrintTechnicalCurveType.OutputSkullSimulated:
                case PrintTechnicalCurveType.OutputSkullTargetAndSimulated:
                    return GraphType.SkullOutput;

                case PrintTechnicalCurveType.InputOutputSkull:
                    return GraphType.SkullInputOutput;

                default:
                    return GraphType.InsertionGain;
            }
        }

        /// <summary>
        /// SPLogram and FLogram always show the target. In the technical view, only the
        /// TargetAndSimulated curve types do; Simulated-only and input/output types do not. The
        /// fallback curve type InsertionGainTargetAndSimulated therefore shows the target.
        /// </summary>
        private static bool ShouldShowTarget(PrintGraphCategory printGraphCategory, PrintTechnicalCurveType curveType)
        {
            switch (printGraphCategory)
            {
                case PrintGraphCategory.AudiologicalView:
                    return false;

                case PrintGraphCategory.SPLogram:
                case PrintGraphCategory.FLogram:
                    return true;

                case PrintGraphCategory.TechnicalView:
                    switch (curveType)
                    {
                        case PrintTechnicalCurveType.InsertionGainTargetAndSimulated:
                        case PrintTechnicalCurveType.Gain2ccTargetAndSimulated:
                        case PrintTechnicalCurveType.OutputInSituTargetAndSimulated:
                        case PrintTechnicalCurveType.HeadGainTargetAndSimulated:
                        case PrintTechnicalCurveType.OutputHeadTargetAndSimulated:
                        case PrintTechnicalCurveType.GainSkullTargetAndSimulated:
                        case PrintTechnicalCurveType.OutputSkullTargetAndSimulated:
                            return true;
                    }

                    return false;

                default:
                    return false;
            }
        }
    }
}
