/*
 * Draws the tinnitus area curve only when tinnitus is on for this fitting session and the
 * configured program. The area's upper edge comes from the TinnitusLevelResponse curve, and the UI
 * curve type depends on the graph type. Curves built here always show on the legend and support
 * the selected range. Each of them is updated with the selected range as given, with no extra
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.ConstantResources.Presets.ResourceContainers.Shared;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Phx = Galmeria.Phoenix.BusinessLogic;
using static Galmeria.Phoenix.CommonUI.PhoenixStringExtension;
using Point = System.Windows.Point;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class TinnitusCurveFactory : AreaCurvesFactory
    {
        private const string LabelKey = "String.FittingGraph.CurveLabel.Tinnitus";
        private readonly ITinnitusSupport tinnitusSupport;
        private readonly string fittingSessionId;

        public TinnitusCurveFactory(ITinnitusSupport tinnitusSupport, GraphConfiguration configuration, string fittingSessionId, string locale)
            : base(configuration, locale)
        {
            this.tinnitusSupport = tinnitusSupport;
            this.fittingSessionId = fittingSessionId;
            UpperSourceCurveType = CurveType.TinnitusLevelResponse;
        }

        /// <summary>
        /// SPLogram and CouplerOutput give TinnitusPattern, AudiologicalView gives TinnitusMaximum,
        /// and any other graph type gives OptimalGainTarget. The value is read from Configuration
        /// on each access, and UpdateRange matches curves by it.
        /// </summary>
        public override UiCurveType UiCurveType
        {
            get
            {
                if (Configuration.GraphType == Preferences.GraphType.SPLogram)
                {
                    return UiCurveType.TinnitusPattern;
                }
                else if (Configuration.GraphType == Preferences.GraphType.AudiologicalView)
                {
                    return UiCurveType.TinnitusMaximum;
                }
                else if (Configuration.GraphType == Preferences.GraphType.CouplerOutput)
                {
                    return UiCurveType.TinnitusPattern;
                }
                return UiCurveType.OptimalGainTarget;
            }
        }

        protected override bool DisplayOnGraphLegend => true;

        protected override bool SupportsSelectedRange => true;

        /// <summary>
        /// The range is passed through as given, null included, to every curve of this UI type.
        /// </summary>
        public override void UpdateRange(PhoenixRange range, params Curve[] curves)
        {
            curves
                .Where(c => c.CurveType == UiCurveType.ToString())
                .ToList()
                .ForEach(i => i.Update(range));
        }

        public override IEnumerable<Curve> GetCurves(BusinessLogic.ResponseManager.ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            // The on/off state is queried on every call; when tinnitus is off, no curves are
            // returned.
            if (tinnitusSupport.IsTinnitusOn(fittingSessionId, Configuration.Program))
            {
                var curves = GetAreaCurves(responseCurves, selectedRange, GetToolTipResolver(), () => LabelKey.GetString(Locale));
                // The built curves are copied into an array so they can be passed as UpdateRange's
                // params argument.
                UpdateRange(selectedRange, curves.ToArray());
                return curves;
            }
            return Enumerable.Empty<Curve>();
        }

        private Func<Point, string> GetToolTipResolver()
        {
            // The tooltip ignores the point and shows the same label text anywhere on the curve.
            return (point) =>
            {
                return LabelKey.GetString();
            };
        }
    }
}
