/*
 * Supplies the shaded highlighted-area curves of a fitting graph for one side, drawing them only
 * from UI curve factories; the base class receives null for the response manager and for the
 * supported responses. Two factories, one for each highlighted stimuli-level range type, are built
 * on first use and then reused, and the configuration's highlightable curve list decides which of
 * them run. Both the full read and the filtered read go through the parameterless GetCurves.
 * UpdateCurves regenerates curves and writes them into the caller's existing Curve objects in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
// using Galmeria.Phoenix.BusinessLogic.CoreContract;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;

using Galmeria.Phoenix.CommonUI.Support;


namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class HighlightedAreaCurveDataProvider : CurveDataProvider
    {
        private IEnumerable<UiCurvesFactory> curvesFactories;
        /// <summary>
        /// Kept as the Lazy itself so every factory receives the same lazily held cache; the
        /// constructor already reads Value for the base class, so the cache is created at
        /// construction.
        /// </summary>
        private readonly Lazy<IHighlightedAreaCurveCache> highlightedAreaCurveCache;

        public HighlightedAreaCurveDataProvider(GraphConfiguration configuration, StrictSide side, string fittingSessionId,
            string locale, Lazy<IHighlightedAreaCurveCache> highlightedAreaCurveCache)
            : base(highlightedAreaCurveCache.Value, null, null, configuration, side, fittingSessionId, locale)
        {
            this.highlightedAreaCurveCache = highlightedAreaCurveCache;
        }

        /// <summary>
        /// Builds every highlightable curve, then keeps those whose CurveType string equals one of
        /// the requested ids; an empty id array yields nothing.
        /// </summary>
        public override IEnumerable<Curve> GetCurves(string[] curveIds)
        {
            return GetCurves().Where(c => curveIds.Contains(c.CurveType));
        }

        public override IEnumerable<Curve> GetCurves()
        {
            var curves = new List<Curve>();
            // Read once so that all factories in this pass share the same selected range.
            var selectedRangeValue = SelectedRange;
            foreach (var uiCurve in Configuration.HighlightableCurves)
            {
                // Configuration order decides curve order; a UI curve type with no matching
                // factory is skipped without notice.
                var curveFactory = CurveFactories.FirstOrDefault(f => f.UiCurveType == uiCurve);
                if (curveFactory != null)
                {
                    // Only factories with no source curve types add curves here; they get null as
                    // source data and build from the selected range alone.
                    if (curveFactory.SourceCurveTypes == null || !curveFactory.SourceCurveTypes.Any())
                    {
                        curves.AddRange(curveFactory.GetCurves(null, selectedRangeValue).ToList());
                    }
                    else
                    {
                        this.Logger().Warn("Highlighting curves which are based on BL curve types is not yet implemented");
                    }
                }
            }

            return curves;
        }

        public override CurvesUpdateResult UpdateCurves(string[] updatedCurves, Curve[] curves)
        {
            // With no highlightable curves configured, nothing is touched and an empty result is
            // returned.
            if (Configuration.HighlightableCurves.Count > 0)
            {
                var uiCurvesToUpdate = ParseUiCurves(updatedCurves);

                foreach (var uiCurveType in uiCurvesToUpdate)
                {
                    // The existing curve must match both the type name and this provider's side,
                    // so curves of the other side in the same array are left alone.
                    var curveToUpdate = curves.FirstOrDefault(c => c.CurveType == uiCurveType.ToString() && c.Side == Side);
                    var curveFactory = CurveFactories.FirstOrDefault(f => f.UiCurveType == uiCurveType);

                    if (curveFactory != null && curveToUpdate != null)
                    {
                        if (curveFactory.SourceCurveTypes != null && curveFactory.SourceCurveTypes.Any())
                        {
                            this.Logger().Warn("Highlighting curves which are based on BL curve types is not yet implemented");
                        }
                        else
                        {
                            // Regenerates the factory's curves and picks the one that
                            // IsTheSameCurve pairs with the existing curve.
                            var newCurve =
                                curveFactory.GetCurves(null, SelectedRange).ToList().FirstOrDefault(c => CurveDataProvider.IsTheSameCurve(c, curveToUpdate));
                            if (newCurve != null)
                            {
                                curveToUpdate.Update(newCurve);
                            }
                            else
                            {
                                // The curve is no longer produced for the current range, so it is
                                // emptied rather than removed, and the caller keeps the same
                                // object.
                                curveToUpdate.Points.Clear();
                            }
                        }
                    }
                }
            }

            return new CurvesUpdateResult();
        }

        private IEnumerable<UiCurvesFactory> CurveFactories
        {
            get
            {
                // Built on first access and then reused for the rest of the provider's lifetime.
                return curvesFactories ??= new List<UiCurvesFactory>
                {
                        new HighlightedAreaCurveFactory(Configuration,
                            CommonUI.Support.UiCurveType.HighlightedOutputAllowableStimuliLevelRange, Side, FittingSessionId,
                            Locale, highlightedAreaCurveCache),
                        new HighlightedAreaCurveFactory(Configuration,
                            CommonUI.Support.UiCurveType.HighlightedGainAllowableStimuliLevelRange, Side, FittingSessionId,
                            Locale, highlightedAreaCurveCache)
                };
            }
        }
    }
}
