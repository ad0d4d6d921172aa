/*
 * Shades a full-height vertical band on the fitting graph over every frequency where the chosen
 * frequency lowering response is nonzero. It draws only when frequency lowering is on for the
 * configured program and side. The two concrete subclasses differ only in the source curve type
 * they read, FLAmplificationBefore or FLAmplificationAfter, and in the UI curve type they report.
 * Each call returns either no curve or exactly one area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public abstract class FrequencyLoweringCurveFactory : UiCurvesFactory
    {
        private readonly StrictSide side;
        private readonly string fittingSessionId;
        private readonly ITrimmerManager trimmerManager;
        private readonly IFrequencyLoweringTrimmerHelper frequencyLoweringTrimmerHelper;

        protected FrequencyLoweringCurveFactory(ITrimmerManager trimmerManager, GraphConfiguration configuration, StrictSide side, string fittingSessionId, string locale, IFrequencyLoweringTrimmerHelper frequencyLoweringTrimmerHelper) 
            : base(configuration, locale)
        {
            this.side = side;
            this.fittingSessionId = fittingSessionId;
            this.trimmerManager = trimmerManager;
            this.frequencyLoweringTrimmerHelper = frequencyLoweringTrimmerHelper;
            // The subclass constructors assign Configuration again with the same value.
            this.Configuration = configuration;
        }

        public override IEnumerable<Curve> GetCurves(ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            // The helper is asked about Configuration.Program, the program the graph shows, rather
            // than a fixed program slot.
            if (responseCurves != null && SourceCurveTypes.Any() && frequencyLoweringTrimmerHelper.IsFrequencyLoweringOn(fittingSessionId, this.trimmerManager, this.side, this.Configuration.Program))
            {
                // Only the first entry of SourceCurveTypes is used, even if a subclass lists more.
                ResponseCurve sourceCurve = responseCurves.FirstOrDefault(c => c.Definition.CurveType == this.SourceCurveTypes.First());

                if (sourceCurve != null)
                {
                    // Points with zero gain are dropped, so the band covers only the frequencies
                    // where this source curve has a value.
                    var points = sourceCurve.Curve
                        .Where(p => Math.Abs(p.Y) > double.Epsilon)
                        .ToList();

                    if (points.Count == 0)
                    {
                        return Enumerable.Empty<Curve>();
                    }

                    // Z comes from the first remaining point's value divided by 7. For example, a
                    // first value of 14 gives Z 2.
                    double zIndex = points.First().Y;
                    // The borders reuse the kept X values and span the configured Y axis limits,
                    // so the band fills the graph's full height.
                    var lowerBorder = points.Select(x => new Point { X = x.X, Y = Configuration.YAxisLowerLimit }).ToArray();
                    var upperBorder = points.Select(x => new Point { X = x.X, Y = Configuration.YAxisUpperLimit }).ToArray();
                    return new[]
                    {
                        new AreaCurve(
                            GetCurvePoints(lowerBorder.ToArray()),
                            GetCurvePoints(upperBorder.ToArray()),
                            selectedRange,
                            null,
                            null)
                        {
                            CurveType = UiCurveType.ToString(),
                            Z = zIndex / 7
                        }
                    };
                }
            }
            return Enumerable.Empty<Curve>();
        }
    }

    internal class FrequencyLoweringDestinationCurveFactory : FrequencyLoweringCurveFactory
    {
        public FrequencyLoweringDestinationCurveFactory(ITrimmerManager trimmerManager, GraphConfiguration configuration, StrictSide side, string fittingSessionId, string locale, IFrequencyLoweringTrimmerHelper frequencyLoweringTrimmerHelper) 
            : base(trimmerManager, configuration, side, fittingSessionId, locale, frequencyLoweringTrimmerHelper)
        {
            // Repeats the base constructor's assignment of Configuration.
            this.Configuration = configuration;
        }

        public override UiCurveType UiCurveType => UiCurveType.FrequencyLoweringDestination;

        /// <summary>
        /// Reads the response after frequency lowering.
        /// </summary>
        public override IEnumerable<CurveType> SourceCurveTypes => new [] { CurveType.FLAmplificationAfter };
    }

    internal class FrequencyLoweringSourceCurveFactory : FrequencyLoweringCurveFactory
    {
        public FrequencyLoweringSourceCurveFactory(ITrimmerManager trimmerManager, GraphConfiguration configuration, StrictSide side, string fittingSessionId, string locale, IFrequencyLoweringTrimmerHelper frequencyLoweringTrimmerHelper) 
            : base(trimmerManager, configuration, side, fittingSessionId, locale, frequencyLoweringTrimmerHelper)
        {
            this.Configuration = configuration;
        }

        public override UiCurveType UiCurveType => UiCurveType.FrequencyLoweringSource;

        /// <summary>
        /// Reads the response before frequency lowering.
        /// </summary>
        public override IEnumerable<CurveType> SourceCurveTypes => new[] { CurveType.FLAmplificationBefore };
    }
}
