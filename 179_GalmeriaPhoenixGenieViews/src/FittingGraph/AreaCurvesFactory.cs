/*
 * Abstract base for factories that draw one shaded area from response curves. A subclass sets
 * LowerSourceCurveType, UpperSourceCurveType or both. GetAreaCurves then picks a matching response
 * curve for each type that is set and stores it in LowerSourceCurve or UpperSourceCurve. From
 * these it builds a single AreaCurve: between the two curves when both types are set, or otherwise
 * between the one curve and the configured Y-axis limit. SourceCurveTypes reports the types that
 * are set, and the two virtual filters let subclasses change how each bound curve is picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI;
// No part holds this namespace, nothing here uses it: using Galmeria.Phoenix.CommonUI.ModelViews.ResponseGraph;
using Galmeria.Phoenix.CommonUI.Support;
using Point = System.Windows.Point; // the curves' tooltip point (BusinessLogic has a Point too)

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public abstract class AreaCurvesFactory : UiCurvesFactory
    {
        /// <summary>
        /// Copied into DisplayOnLegend of every AreaCurve built here, so areas stay off the legend
        /// unless a subclass overrides this.
        /// </summary>
        protected virtual bool DisplayOnGraphLegend { get { return false; } }

        /// <summary>
        /// A null type means that bound does not come from a curve. If neither type is set,
        /// GetAreaCurves throws as soon as it gets a non-null curve array.
        /// </summary>
        protected CurveType? LowerSourceCurveType { get; set; }
        protected CurveType? UpperSourceCurveType { get; set; }

        /// <summary>
        /// GetAreaCurves sets these to the filter result, which may be null, for each type that is
        /// set; a bound whose type is null keeps its previous value.
        /// </summary>
        protected ResponseCurve LowerSourceCurve { get; set; }
        protected ResponseCurve UpperSourceCurve { get; set; }

        protected Func<string, string> LabelKeyDecorator { get; }

        protected AreaCurvesFactory(GraphConfiguration configuration, string locale, Func<string, string> labelKeyDecorator = null)
            : base(configuration, locale)
        {
            // Falls back to the Decorate method of a new LabelKeyDecorator, so the property is
            // never null after construction.
            LabelKeyDecorator = labelKeyDecorator ?? new LabelKeyDecorator().Decorate;
        }

        public override IEnumerable<CurveType> SourceCurveTypes
        {
            // The iterator runs lazily and yields zero, one or two types, lower before upper,
            // using the property values current when it is enumerated.
            get
            {
                if (LowerSourceCurveType != null)
                {
                    yield return LowerSourceCurveType.Value;
                }

                if (UpperSourceCurveType != null)
                {
                    yield return UpperSourceCurveType.Value;
                }
            }
        }

        /// <summary>
        /// Returns at most one curve. It returns an empty sequence when responseCurves is null or a
        /// required source curve is missing. For example, if both types are set and only the lower
        /// one is found, no area is built.
        /// </summary>
        protected IEnumerable<Curve> GetAreaCurves(ResponseCurve[] responseCurves,
            PhoenixRange selectedRange,
            Func<Point, string> toolTipResolver = null,
            Func<string> labelResolver = null)
        {
            // The range is kept only if the inherited IsMatchingRangeValue accepts it; the
            // two-curve branch uses this value, while the single-bound branches pass selectedRange
            // as given.
            PhoenixRange effectiveRangeValue = IsMatchingRangeValue(selectedRange) ? selectedRange : null;

            if (responseCurves != null)
            {
                if ((LowerSourceCurveType != null) && (UpperSourceCurveType != null))
                {
                    LowerSourceCurve = FilterLowerSourceCurve(responseCurves);
                    UpperSourceCurve = FilterUpperSourceCurve(responseCurves);

                    // Both bounds must be found; if either filter returns null, control falls
                    // through to the empty result.
                    if ((LowerSourceCurve != null) && (UpperSourceCurve != null))
                    {
                        // The inherited SupportsSelectedRange picks the AreaCurve constructor
                        // overload that takes a range.
                        if (SupportsSelectedRange)
                        {
                            return new[] { new AreaCurve(GetCurvePoints(LowerSourceCurve.Curve), GetCurvePoints(UpperSourceCurve.Curve), effectiveRangeValue, toolTipResolver, labelResolver)
                            {
                                // Side and Z (the stimulus level) come from the lower curve's
                                // definition.
                                CurveType = UiCurveType.ToString(),
                                Side = LowerSourceCurve.Definition.Side,
                                Z = LowerSourceCurve.Definition.Stimuli,
                                DisplayOnLegend = DisplayOnGraphLegend
                            }};
                        }
                        else
                        {
                            return new[] { new AreaCurve(GetCurvePoints(LowerSourceCurve.Curve), GetCurvePoints(UpperSourceCurve.Curve), toolTipResolver, labelResolver)
                            {
                                CurveType = UiCurveType.ToString(),
                                Side = LowerSourceCurve.Definition.Side,
                                Z = LowerSourceCurve.Definition.Stimuli,
                                DisplayOnLegend = DisplayOnGraphLegend
                            }};
                        }                        
                    }
                }
                else if (LowerSourceCurveType != null)
                {
                    // With only a lower curve, the area reaches up to
                    // Configuration.YAxisUpperLimit.
                    LowerSourceCurve = FilterLowerSourceCurve(responseCurves);

                    if (LowerSourceCurve != null)
                    {
                        if (SupportsSelectedRange)
                        {
                            return new[] { new AreaCurve(GetCurvePoints(LowerSourceCurve.Curve), Configuration.YAxisUpperLimit, selectedRange, toolTipResolver, labelResolver)
                            {
                                CurveType = UiCurveType.ToString(),
                                Side = LowerSourceCurve.Definition.Side,
                                Z = LowerSourceCurve.Definition.Stimuli,
                                DisplayOnLegend = DisplayOnGraphLegend
                            }};
                        }
                        else
                        {
                            return new[] { new AreaCurve(GetCurvePoints(LowerSourceCurve.Curve), Configuration.YAxisUpperLimit, toolTipResolver, labelResolver)
                            {
                                CurveType = UiCurveType.ToString(),
                                Side = LowerSourceCurve.Definition.Side,
                                Z = LowerSourceCurve.Definition.Stimuli,
                                DisplayOnLegend = DisplayOnGraphLegend
                            }};
                        }
                        
                    }
                }
                else if (UpperSourceCurveType != null)
                {
                    // With only an upper curve, the area reaches down to
                    // Configuration.YAxisLowerLimit, and Side and Z come from the upper curve.
                    UpperSourceCurve = FilterUpperSourceCurve(responseCurves);

                    if (UpperSourceCurve != null)
                    {
                        if (SupportsSelectedRange)
                        {
                            return new[] { new AreaCurve(GetCurvePoints(UpperSourceCurve.Curve), Configuration.YAxisLowerLimit, selectedRange, toolTipResolver, labelResolver)
                            {
                                CurveType = UiCurveType.ToString(),
                                Side = UpperSourceCurve.Definition.Side,
                                Z = UpperSourceCurve.Definition.Stimuli,
                                DisplayOnLegend = DisplayOnGraphLegend
                            }};
                        }
                        else
                        {
                            return new[] { new AreaCurve(GetCurvePoints(UpperSourceCurve.Curve), Configuration.YAxisLowerLimit, toolTipResolver, labelResolver)
                            {
                                CurveType = UiCurveType.ToString(),
                                Side = UpperSourceCurve.Definition.Side,
                                Z = UpperSourceCurve.Definition.Stimuli,
                                DisplayOnLegend = DisplayOnGraphLegend
                            }};
                        }                        
                    }
                }
                else if (LowerSourceCurveType == null && UpperSourceCurveType == null)
                {
                    // Reached only when the input is non-null, because a null array skips straight
                    // to the empty result even if no types are set.
                    throw new InvalidOperationException("No upper or lower curve source defined.");
                }
            }

            return Enumerable.Empty<Curve>();
        }

        protected virtual ResponseCurve FilterUpperSourceCurve(ResponseCurve[] responseCurves)
        {
            // FirstOrDefault returns the first curve whose type matches, so among duplicates the
            // earliest wins; the comparison against the nullable type is lifted, and the result is
            // null when nothing matches.
            return responseCurves.FirstOrDefault(c => c.Definition.CurveType == UpperSourceCurveType);
        }

        protected virtual ResponseCurve FilterLowerSourceCurve(ResponseCurve[] responseCurves)
        {
            // Same picking rule as the upper filter, applied to LowerSourceCurveType.
            return responseCurves.FirstOrDefault(c => c.Definition.CurveType == LowerSourceCurveType);
        }
    }
}
