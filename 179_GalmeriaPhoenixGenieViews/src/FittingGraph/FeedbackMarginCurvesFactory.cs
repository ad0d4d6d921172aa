/*
 * Draws the feedback margin, the area between the instrument response and its feedback limit, on
 * the fitting graph. When a headroom matrix trimmer exists for the side, a feedback limit source
 * other than Predicted or Measured gets one child area per frequency band, each tagged with that
 * band's risk. Otherwise a single plain area is drawn. Whether the headroom trimmer exists is
 * looked up once, in the constructor, and that result picks the path in both UiCurveType and
 * GetCurves. All trimmer and source lookups use Program1 and the factory's Side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager; // FeedbackLimitSource
using BusinessTierFacade = Galmeria.Phoenix.Application.BusinessTierFacade; // the file names BusinessTierFacade.TrimmerPath

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Builds the feedback margin area between the instrument's response and its feedback limit (the
    /// headroom the risk grid classifies), split into one child area per risk band when the device
    /// exposes a headroom risk grid.
    /// </summary>
    public class FeedbackMarginCurvesFactory : AreaCurvesFactory
    {
        /// <summary>
        /// Set before the trimmer lookup at the end of the constructor, because
        /// FeedbackHeadroomTrimmer builds its path from Side.
        /// </summary>
        protected StrictSide Side { get; set; }
        private readonly IFeedbackSourceCache feedbackLimitSourceCache;
        private readonly ITrimmerManager trimmerManager;
        private readonly ITinnitusSupport tinnitusSupport;
        private readonly string fittingSessionId;
        /// <summary>
        /// Fixed at construction, so a headroom trimmer that appears or disappears later in the
        /// session does not change the chosen path.
        /// </summary>
        private readonly bool useRiskAssessmentCurve;

        public FeedbackMarginCurvesFactory(
            IFeedbackSourceCache feedbackLimitSourceCache,
            ITrimmerManager trimmerManager,
            ITinnitusSupport tinnitusSupport,
            GraphConfiguration configuration,
            StrictSide side,
            string fittingSessionId,
            string locale,
            Func<string, string> labelKeyDecorator = null)
            : base(configuration, locale, labelKeyDecorator)
        {
            // The trimmer manager and session id must be assigned before useRiskAssessmentCurve is
            // computed below, since FeedbackHeadroomTrimmer reads both.
            this.feedbackLimitSourceCache = feedbackLimitSourceCache;
            this.trimmerManager = trimmerManager;
            this.tinnitusSupport = tinnitusSupport;
            this.fittingSessionId = fittingSessionId;
            Side = side;
            LowerSourceCurveType = CurveType.Plain;
            UpperSourceCurveType = CurveType.InstrumentFeedbackLimit;
            // Queries the trimmer manager here, so this line must stay after every field it
            // depends on is set.
            this.useRiskAssessmentCurve = FeedbackHeadroomTrimmer != null;
        }

        protected override bool DisplayOnGraphLegend
        {
            get { return true; }
        }

        public override UiCurveType UiCurveType
        {
            get
            {
                // Only Program1 is consulted, whatever program the graph shows. This version's sources are
                // Predicted and Measured only: no source is CFL, so the HFL curve is drawn.
                if (feedbackLimitSourceCache.GetSource(fittingSessionId, Side, ProgramSlot.Program1) is not (FeedbackLimitSource.Predicted or FeedbackLimitSource.Measured))
                {
                    if (!this.useRiskAssessmentCurve)
                    {
                        return UiCurveType.CFLCurve;
                    }
                    return UiCurveType.FeedbackMarginZone;
                }
                return UiCurveType.HFLCurve;
            }
        }

        public override IEnumerable<Curve> GetCurves(ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            // A muted microphone on Program1 yields no curves at all, on either the risk path or
            // the plain path.
            if (!tinnitusSupport.IsMicrophoneMuted(fittingSessionId, ProgramSlot.Program1))
            {
                if (this.useRiskAssessmentCurve)
                {
                    // Risk bands apply only to CFL; other sources fall through to the plain area,
                    // unless the gain limit is off. No source of this version (Predicted, Measured) is CFL.
                    if (feedbackLimitSourceCache.GetSource(fittingSessionId, Side, ProgramSlot.Program1) is not (FeedbackLimitSource.Predicted or FeedbackLimitSource.Measured))
                    {
                        // Only the risk path returns empty on null input; null on the plain path
                        // is passed on to GetAreaCurves unchanged.
                        if (responseCurves == null)
                        {
                            return Enumerable.Empty<Curve>();
                        }
                        return GetRiskCurves(responseCurves);
                    }
                    // With the risk trimmer present and a Predicted or Measured source, the plain
                    // area is hidden when the gain mode trimmer reads GainLimitOff.
                    if (this.IsGainLimitOff)
                    {
                        return Enumerable.Empty<Curve>();
                    }
                }
                // The same localized label serves as both the per-point tooltip and the legend
                // text.
                string key = GetCurveLabelKey();
                return GetAreaCurves(
                    responseCurves,
                    selectedRange,
                    point => key.GetString(Locale),
                    () => key.GetString(Locale)
                    );
            }
            return Enumerable.Empty<Curve>();
        }

        /// <summary>
        /// An iterator, so LowerSourceCurve and UpperSourceCurve are assigned only when the result
        /// is enumerated. Children are yielded first with Z 1..n, and then the parent with Z 0,
        /// which holds all of them and alone may appear on the legend.
        /// </summary>
        public IEnumerable<Curve> GetRiskCurves(ResponseCurve[] responseCurves)
        {
            var feedbackHeadroomTrimmer = this.FeedbackHeadroomTrimmer;
            var frequencies = feedbackHeadroomTrimmer.Grid.BandFrequencies;
            // Risks are read by band index below, so this array needs at least as many entries as
            // there are bands, that is BandFrequencies length minus one.
            string[] feedbackRisks = feedbackHeadroomTrimmer.TrimmerProperties.FeedbackRisks.Select(ConvertRisk).ToArray();

            // The lower filter clamps the response under the limit, so every band area has its
            // lower edge at or below its upper edge.
            LowerSourceCurve = FilterLowerSourceCurve(responseCurves);
            UpperSourceCurve = FilterUpperSourceCurve(responseCurves);

            if (LowerSourceCurve == null || LowerSourceCurve.Curve.Length == 0 || UpperSourceCurve == null || UpperSourceCurve.Curve.Length == 0)
            {
                yield break;
            }

            // With band edges {250, 1000, 4000}, two AreaPoints come back: 250–1000 and 1000–4000.
            AreaPoints[] splitCurves = FrequencySplit(LowerSourceCurve.Curve.ToList(), UpperSourceCurve.Curve.ToList(), frequencies).ToArray();
            string key = GetCurveLabelKey();
            ParentAreaCurve<string> parentCurve = new ParentAreaCurve<string>(
                GetCurvePoints(LowerSourceCurve.Curve.ToArray()),
                GetCurvePoints(UpperSourceCurve.Curve.ToArray()),
                null,
                () => key.GetString(Locale))
                {
                    CurveType = UiCurveType.ToString(),
                    Z = 0,
                    DisplayOnLegend = DisplayOnGraphLegend,
                    Data = String.Empty,
                    Side = LowerSourceCurve.Definition.Side
                };

            // Band i takes feedbackRisks[i], so with edges {250, 1000, 4000} and risks {Low,
            // High}, 250–1000 is Low with Z 1 and 1000–4000 is High with Z 2.
            for (int i = 0; i < splitCurves.Count(); i++)
            {
                string riskName = feedbackRisks[i];
                string tooltipKey = "String.FittingGraph.ToolTip.CurveType.FeedbackRisk." + riskName;
                AreaCurve<string> curve = new AreaCurve<string>(GetCurvePoints(splitCurves[i].Lower), GetCurvePoints(splitCurves[i].Upper), point => tooltipKey.GetString(Locale), null)
                {
                    CurveType = UiCurveType.ToString(),
                    Z = i + 1,
                    DisplayOnLegend = false,
                    Data = feedbackRisks[i],
                    Side = LowerSourceCurve.Definition.Side
                };
                parentCurve.ChildCurves.Add(curve);
                yield return curve;
            }

            yield return parentCurve;
        }

        public string ConvertRisk(FeedbackRisk feedbackRisk)
        {
            switch (feedbackRisk)
            {
                case FeedbackRisk.Low: return "Low";
                case FeedbackRisk.Medium: return "Medium";
                case FeedbackRisk.High: return "High";
                // Any other value gives an empty risk name, so the tooltip key then ends at
                // "FeedbackRisk.".
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Queries the trimmer manager on every access. It is null when no Headroom path exists,
        /// and Single() requires exactly one matrix trimmer when a path does exist.
        /// </summary>
        private MatrixTrimmer<FeedbackRiskProperty> FeedbackHeadroomTrimmer
        {
            get
            {
                string mpcPath = BusinessTierFacade.TrimmerPath.Create(SystemPart.AntiFeedbackEngine, Side, ProgramSlot.Program1, "Gain", "Headroom");
                
                var trimmerPaths = this.trimmerManager.QueryTrimmerPaths(this.fittingSessionId, mpcPath);

                if (!trimmerPaths.Any())
                {
                    return null;
                }
                return trimmerManager.GetMatrixTrimmers<FeedbackRiskProperty>(fittingSessionId, trimmerPaths).Single();
            }
        }

        private bool IsGainLimitOff
        {
            get
            {
                string mpcPath = BusinessTierFacade.TrimmerPath.Create(
                    SystemPart.AntiFeedbackEngine,
                    Side,
                    ProgramSlot.Program1,
                    "AntiFeedback",
                    "AntiFeedbackLimitGainMode");
                var trimmerPaths = trimmerManager.QueryTrimmerPaths(fittingSessionId, mpcPath);
                // No trimmer at the path gives null, so the property reads false and the gain
                // limit counts as on.
                var trimmer = trimmerManager.GetTrimmers(fittingSessionId, trimmerPaths).SingleOrDefault();
                return trimmer?.Value == "GainLimitOff";
            }
        }

        /// <summary>
        /// Cuts the lower and upper point lists into one area per pair of adjacent band edges. Each
        /// segment is closed with points exactly at its two edges, whose values come from
        /// interpolating the spectra at the edge frequencies. The upper list is cut with the lower
        /// list's indices, so both lists must share the same X grid.
        /// </summary>
        internal static IEnumerable<AreaPoints> FrequencySplit(List<Point> lower, List<Point> upper, double[] Frequencies)
        {
            var lowerSpectrum = new Spectrum
            {
                Frequencies = lower.Select(p => p.X).ToArray(),
                Values = lower.Select(p => p.Y).ToArray()
            };
            var lowerFrequencies = lowerSpectrum.ToFrequencies(Frequencies);

            var upperSpectrum = new Spectrum
            {
                Frequencies = upper.Select(p => p.X).ToArray(),
                Values = upper.Select(p => p.Y).ToArray()
            };
            var upperFrequencies = upperSpectrum.ToFrequencies(Frequencies);

            int startIndex = 0;
            for (int i = 0; i < Frequencies.Count() - 1; i++)
            {
                // Searching from the previous start keeps the scan moving forward. Points must be
                // sorted by X.
                startIndex = lower.FindIndex(startIndex, p => p.X >= Frequencies[i]);
                // The range stops before the first point at or above the next edge. With X {100,
                // 500, 1000, 2000, 4000} and edges {250, 1000, 4000}, band 0 takes only the 500
                // point and band 1 takes 1000 and 2000.
                int length = lower.FindIndex(startIndex, p => p.X >= Frequencies[i + 1]) - startIndex;

                var lowerFrequencySegment = lower.GetRange(startIndex, length).ToList();
                var upperFrequencySegment = upper.GetRange(startIndex, length).ToList();

                // The inserted edge points make neighbouring bands meet at the same frequency and
                // value, so the child areas join without gaps.
                lowerFrequencySegment.Insert(0, new Point { X = Frequencies[i], Y = lowerFrequencies.Values[i] });
                lowerFrequencySegment.Add(new Point { X = Frequencies[i + 1], Y = lowerFrequencies.Values[i + 1] });

                upperFrequencySegment.Insert(0, new Point { X = Frequencies[i], Y = upperFrequencies.Values[i] });
                upperFrequencySegment.Add(new Point { X = Frequencies[i + 1], Y = upperFrequencies.Values[i + 1] });

                AreaPoints areaPoints = new AreaPoints { Lower = lowerFrequencySegment, Upper = upperFrequencySegment};
                yield return areaPoints;
            }
        }

        /// <summary>
        /// Lowers each response point to the feedback limit wherever it lies above it. Values are
        /// written into the points of the curve the base returns, and the loop runs over the upper
        /// curve's length, so the lower curve needs at least as many points.
        /// </summary>
        protected override ResponseCurve FilterLowerSourceCurve(ResponseCurve[] responseCurves)
        {
            ResponseCurve lowerCurve = base.FilterLowerSourceCurve(responseCurves);
            ResponseCurve upperCurve = base.FilterUpperSourceCurve(responseCurves);

            if (lowerCurve != null && upperCurve != null)
            {
                for (int i = 0; i < upperCurve.Curve.Length; i++)
                {
                    lowerCurve.Curve[i].Y = Math.Min(lowerCurve.Curve[i].Y, upperCurve.Curve[i].Y);
                } 
            }

            return lowerCurve;
        }

        protected virtual string GetCurveLabelKey()
        {
            // The key follows UiCurveType, so CFL, HFL and margin zone each get their own label,
            // passed through the optional decorator.
            return this.LabelKeyDecorator($"String.FittingGraph.CurveLabel.{UiCurveType}");
        }
    }

    /// <summary>
    /// One band's lower and upper edge points, produced by FrequencySplit.
    /// </summary>
    public class AreaPoints
    {
        internal IList<Point> Lower;
        internal IList<Point> Upper;
    }
}
