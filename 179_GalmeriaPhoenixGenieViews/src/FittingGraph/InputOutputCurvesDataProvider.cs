/*
 * Produces the input-output curve of a fitting graph for one side, along with its label and hover
 * tooltip. GetCurves first refreshes the compression-ratio trimmer, then builds at most one
 * response definition at the first configured frequency, lets the base class filter it, and asks
 * the response manager for the curve. Each returned curve carries a tooltip delegate that reads
 * the trimmer field when the tooltip is shown, so the tooltip reflects whatever trimmer the latest
 * GetCurves call stored. UpdateCurves reuses GetCurves and copies the new data into matching
 * existing curves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Prism.Ioc;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.CoreContract;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Preferences.Enums;
using Galmeria.Phoenix.GenieViews.Preferences;
using Galmeria.Phoenix.GenieCustomControls;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class InputOutputCurvesDataProvider : CurveDataProvider
    {
        /// <summary>
        /// Replaced on every GetCurves call and read later by the tooltip delegates; null gives no
        /// ratios and so no tooltip text.
        /// </summary>
        private MatrixTrimmer compressionRatiosTrimmer;
        private readonly ITrimmerManager trimmerManager;

        public InputOutputCurvesDataProvider(IHighlightedAreaCurveCache selectedRangeCache, IResponseManager responseManager, ITrimmerManager trimmerManager,
            IEnumerable<ResponseTypeNode> supportedResponses, GraphConfiguration configuration,
            StrictSide side, string fittingSessionId, string locale, Func<string, string> labelKeyDecorator = null)
            : base(selectedRangeCache, responseManager, supportedResponses, configuration, side, fittingSessionId, locale, labelKeyDecorator)
        {
            this.trimmerManager = trimmerManager;
        }

        public override IEnumerable<Curve> GetCurves()
        {
            // Must run before the curves are built, because the tooltips created below read it.
            compressionRatiosTrimmer = GainTrimmerHelper.GetCompressionRatios(FittingSessionId, trimmerManager, Side);

            var ioCurveRespDefinitions = GetIoCurveResponseDefinitions();
            var validIoCurveRespDefinitions = FilterResponseDefinitions(ioCurveRespDefinitions);

            if (validIoCurveRespDefinitions.Any())
            {
                var responseCurves = ResponseManager.GetResponse(FittingSessionId, validIoCurveRespDefinitions, true);
                
                // Z and the label both use the definition's stimulus, which here is the frequency
                // the curve was computed at; every curve gets the fixed type name "InputOutput".
                return responseCurves.Select(responseCurve => new Curve(GetCurvePoints(responseCurve.Curve), point => GetToolTip(responseCurve.Definition.Stimuli))
                {
                    CurveType = "InputOutput",
                    Side = Side,
                    Label = GetLabel(responseCurve.Definition.Stimuli),
                    Z = responseCurve.Definition.Stimuli
                }).ToList();
            }

            // Returned when InputOutput is not supported or the base filter removed the
            // definition.
            return Array.Empty<Curve>();
        }

        public override IEnumerable<Curve> GetCurves(string[] curveIds)
        {
            // The id may name either a business curve type or a UI curve type; a match on either
            // returns the full input-output set.
            var curveTypes = ParseCurves(curveIds);
            var uiCurves = ParseUiCurves(curveIds);
            if (curveTypes.Contains(CurveType.InputOutput) || uiCurves.Contains(CommonUI.Support.UiCurveType.InputOutput))
            {
                return GetCurves();
            }
            return Enumerable.Empty<Curve>();
        }

        private IEnumerable<ResponseDefinition> GetIoCurveResponseDefinitions()
        {
            var responseDefinitions = new List<ResponseDefinition>();
            // Produces at most one definition; an unsupported configuration yields an empty list.
            if (Configuration.SupportedCurveTypes.Contains(CurveType.InputOutput))
            {
                // Only the first configured frequency is used; Enumerable.First throws if
                // Frequencies is empty.
                var stimuli = Configuration.Frequencies.First();
                var responseType = GraphTypeConverter.ToResponseType(Configuration.GraphType, Configuration.CouplerType);
                var freeFieldAngle = IncidenceAngleConverter.ToFreeFieldAngle(Configuration.IncidenceAngle);
                var broadbandGrid = BroadbandResolutionConverter.ToBroadbandGrid(Configuration.BroadbandResolution);
                var newResponseDefinition = new ResponseDefinition
                {
                    ResponseType = responseType,
                    Side = Side,
                    Program = Configuration.Program,
                    CurveType = CurveType.InputOutput,
                    Stimuli = stimuli,
                    StimuliType = StimuliType.PureTone,
                    StimuliIncidenceAngle = freeFieldAngle,
                    BroadbandGrid = broadbandGrid
                };
                responseDefinitions.Add(newResponseDefinition);
            }

            return responseDefinitions;
        }

        public override CurvesUpdateResult UpdateCurves(string[] updatedCurves, Curve[] curves)
        {
            // Unlike the filtered GetCurves, only business curve types are checked here, so an id
            // that parses only as a UI curve type triggers no update.
            var curvesToBeUpdated = ParseCurves(updatedCurves).ToList();
            if (curvesToBeUpdated.Contains(CurveType.InputOutput))
            {
                foreach (var newCurve in GetCurves())
                {
                    // SingleOrDefault throws if two existing curves match the same new curve; a
                    // new curve with no match is skipped.
                    var curveToBeUpdated = curves.SingleOrDefault(x => IsTheSameCurve(newCurve, x));
                    curveToBeUpdated?.Update(newCurve);
                }
            }
            return new CurvesUpdateResult();
        }

        /// <summary>
        /// Returns null, meaning no tooltip text, when the trimmer does not give exactly two ratios
        /// for the frequency.
        /// </summary>
        private string GetToolTip(double frequency)
        {
            var compressionRatios = GetCompressionRatios(frequency);
            if (compressionRatios.Count != 2)
            {
                this.Logger().Error("Unexpected number of compression ratios. Expected: 2, found: {0}.", compressionRatios.Count);
                return null;
            }
            
            var stimulusCompressionRatioFormat = "String.FittingGraph.ToolTip.CurveType.InputOutput.Format(LowerGainLevel.UpperGainLevel.CompressionRatio)".GetString(Locale);
            // The ratio strings use the branded one-decimal number format and the current culture,
            // not the graph locale.
            var ratio1 = compressionRatios[0].ToString("String.NumberFormat.N1.Format(Value)".GetBrandedString(), CultureInfo.CurrentCulture);
            var ratio2 = compressionRatios[1].ToString("String.NumberFormat.N1.Format(Value)".GetBrandedString(), CultureInfo.CurrentCulture);

            // The lines come in this order: the heading, then moderate-to-loud with the second
            // ratio, then soft-to-moderate with the first ratio, joined by <br/> markup.
            return
                ("String.FittingGraph.ToolTip.CurveType.InputOutput".GetString(Locale) + "<br/>") +
                string.Format(CultureInfo.CurrentCulture, stimulusCompressionRatioFormat, "String.Common.InputLevel.Moderate".GetString(Locale), "String.Common.InputLevel.Loud".GetString(Locale), ratio2) + "<br/>" +
                string.Format(CultureInfo.CurrentCulture, stimulusCompressionRatioFormat, "String.Common.InputLevel.Soft".GetString(Locale), "String.Common.InputLevel.Moderate".GetString(Locale), ratio1);
        }

        /// <summary>
        /// Takes one ratio per level from the grid column for the frequency, so it returns as many
        /// values as the grid has levels.
        /// </summary>
        private IReadOnlyList<double> GetCompressionRatios(double frequency)
        {
            var compressionRatios = new List<double>();

            if (compressionRatiosTrimmer != null)
            {
                var frequencies = compressionRatiosTrimmer.Grid.Frequencies.ToList();
                // The mapper turns each grid frequency into a band frequency, and that band
                // frequency is compared with the requested one.
                var frequencyMapper = FrequencyMapperFactory.CreateMapper(compressionRatiosTrimmer.Grid.Frequencies.Length, compressionRatiosTrimmer.Grid.FittingBandContext);
                var frequencyIndex = 0;
                foreach (var frequencyInGrid in frequencies)
                {
                    // The comparison is in effect an exact match. If no grid frequency matches,
                    // frequencyIndex stays 0 and the first column's ratios are used.
                    if (Math.Abs(frequencyMapper.GetBandFrequency(frequencyInGrid) - frequency) < double.Epsilon )
                    {
                        frequencyIndex = frequencies.IndexOf(frequencyInGrid);
                        break;
                    }
                }

                // Value is indexed by level first, then by frequency.
                for (var levelsIndex = 0; levelsIndex < compressionRatiosTrimmer.Grid.Levels.Length; levelsIndex++)
                {
                    compressionRatios.Add(compressionRatiosTrimmer.Value[levelsIndex][frequencyIndex]);
                }
            }

            return compressionRatios;
        }

        /// <summary>
        /// Builds the curve label from the decorated input-output label text plus the frequency
        /// value and unit returned by GetFrequencyString.
        /// </summary>
        private string GetLabel(double frequency)
        {
            var frequencyString = frequency.GetFrequencyString();
            var frequencyValue = frequencyString.Value;
            var frequencyUnit = frequencyString.Unit;
            
            // Only this key passes through LabelKeyDecorator, so a side decorator changes this
            // text but not the format string.
            var inputOutputSimulated = LabelKeyDecorator("String.FittingGraph.CurveLabel.InputOutputSimulated").GetString(Locale);
            var labelFormat = "String.FittingGraph.CurveLabel.InputOutputSimulated.Format(CurveLabel.Frequency.Unit)".GetString(Locale);

            return string.Format(CultureInfo.CurrentCulture, labelFormat, inputOutputSimulated, frequencyValue, frequencyUnit);
        }
    }
}
