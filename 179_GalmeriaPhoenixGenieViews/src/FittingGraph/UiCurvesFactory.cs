/*
 * Defines the base for objects that turn response curves into UI curves of one UiCurveType, plus a
 * small result type listing the curves added and removed by an update. Subclasses supply the
 * source curve types and GetCurves. By default a factory does not support a selected range and
 * treats every range as matching.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public abstract class UiCurvesFactory
    {
        public abstract IEnumerable<CurveType> SourceCurveTypes { get; }

        public abstract UiCurveType UiCurveType { get; }

        protected GraphConfiguration Configuration { get; set; }

        protected virtual bool SupportsSelectedRange => false;

        public abstract IEnumerable<Curve> GetCurves(ResponseCurve[] responseCurves, PhoenixRange selectedRange);

        protected virtual bool IsMatchingRangeValue(PhoenixRange range, params ResponseCurve[] responses) => true;

        protected string Locale { get; }

        protected UiCurvesFactory(GraphConfiguration configuration, string locale)
        {
            this.Configuration = configuration;
            this.Locale = locale;
        }

        /// <summary>
        /// Matches on the enum's ToString name, so curves belonging to other factories in the same
        /// array are left alone; an empty array changes nothing.
        /// </summary>
        public virtual void UpdateRange(PhoenixRange range, params Curve[] curves)
        {
            curves.Where(c => c.CurveType == this.UiCurveType.ToString()).ForEach(i => i.Update(range));
        }

        /// <summary>
        /// Returns a deferred sequence: points are converted only when enumerated, each keeping its
        /// X and Y unchanged.
        /// </summary>
        protected virtual IEnumerable<GraphPoint> GetCurvePoints(IList<Point> curve)
        {
            return curve.Select(p => new GraphPoint(p.X, p.Y));
        }
    }

    public class CurvesUpdateResult
    {
        /// <summary>
        /// The default instance starts with empty added and removed collections rather than null.
        /// </summary>
        public CurvesUpdateResult()
        {
            this.NewCurves = [];
            this.RemovedCurves = [];
        }

        public CurvesUpdateResult(IEnumerable<Curve> addedCurves, IEnumerable<Curve> removed)
        {
            this.NewCurves = addedCurves;
            this.RemovedCurves = removed;
        }

        public IEnumerable<Curve> NewCurves { get; }

        public IEnumerable<Curve> RemovedCurves { get; }
    }
}
