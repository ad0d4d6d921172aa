/*
 * Builds the internal hearing-threshold curve from the CurvesHtlAir response curve, with a
 * localized label and point tooltip, and then adds audiogram markers. GetCurves lets the
 * SingleCurvesFactory base build the curves. It then reads the session's non-corrected audiogram
 * for this side and narrows it to its AC part through GetNonCorrectedAudiogram. When that part has
 * values, GetCurves sets marker display from the audiogram graph config and adds the markers. The
 * protected virtual members for the tooltip, label, audiogram selection and audiogram type are the
 * points where subclasses can change these choices.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Point = System.Windows.Point; // the curves' tooltip point (BusinessLogic has a Point too)
using Audiogram = Galmeria.Phoenix.BusinessLogic.Audiogram; // the non-corrected audiogram (AudiogramSupport has an Audiogram too)

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class HtlInternalCurvesFactory : SingleCurvesFactory
    {
        protected string FittingSessionId { get; }
        protected StrictSide Side { get; }
        protected IClinicalDataManager ClientDataManager { get; }
        protected IAudiogramGraphConfig AudiogramGraphConfig { get; }
        /// <summary>
        /// Evaluated on every read, so each GetCurves call queries the session setting again.
        /// </summary>
        protected virtual AudiogramType AudiogramType => GetAudiogramType();

        public HtlInternalCurvesFactory(
            IClinicalDataManager clientDataManager,
            GraphConfiguration configuration,
            IAudiogramGraphConfig audiogramGraphConfig,
            StrictSide side,
            string locale,
            string fittingSessionId,
            Func<string, string> labelKeyDecorator = null)
            : base(configuration, locale, labelKeyDecorator)
        {
            ClientDataManager = clientDataManager;
            AudiogramGraphConfig = audiogramGraphConfig;
            Side = side;
            FittingSessionId = fittingSessionId;
        }

        public override UiCurveType UiCurveType => UiCurveType.HtlInternal;

        public override System.Collections.Generic.IEnumerable<Curve> GetCurves(ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            // responseCurve is null when no curve of the source type is present; it only reaches
            // ResolveLabel, which ignores it here.
            ResponseCurve responseCurve = responseCurves.FirstOrDefault(p => p.Definition.CurveType == SourceCurveType);

            var curves = GetCurves(responseCurves, selectedRange, ResolveToolTip(), ResolveLabel(responseCurve)).ToList();
            AudiogramType audiogramType = AudiogramType;
            // Value(Side) selects this side's non-corrected audiogram. A null result passes
            // through GetNonCorrectedAudiogram as null.
            Audiogram extAudiogram = GetNonCorrectedAudiogram(ClientDataManager.GetNonCorrectedAudiogram(FittingSessionId).Value(Side));
            var curve = curves.FirstOrDefault();
            // Only the first curve gets markers. When the base builds no curve, the empty list is
            // returned unchanged.
            if (curve != null)
            {
                // Without audiogram values, the curve keeps whatever marker setting the base gave
                // it.
                if (extAudiogram?.Values != null)
                {
                    curve.DisplayMarkers = AudiogramGraphConfig.DisplayAudiogramPoints(audiogramType);
                    AudiogramCurveHelper.AddMarkersToAudiogramCurve(curve, extAudiogram);
                }
            }

            return curves;
        }

        protected override CurveType SourceCurveType => CurveType.CurvesHtlAir;

        protected virtual Func<Point, string> ResolveToolTip()
        {
            // The label and format strings are looked up on each tooltip call in Locale. They are
            // then formatted with the current culture, taking the type label and the point text as
            // the two arguments.
            return point =>
            {
                string type = "String.FittingGraph.CurveLabel.HtlInternal".GetString(Locale);
                string subType = GetPointToolTip(point);
                string formatString = "String.FittingGraph.ToolTip.CurveType.Format(CurveType.Point)".GetString(Locale);

                return string.Format(CultureInfo.CurrentCulture, formatString, type, subType);
            };
        }

        protected virtual Func<string> ResolveLabel(ResponseCurve responseCurve)
        {
            // The label key passes through LabelKeyDecorator before lookup; the response curve
            // argument is unused.
            return () => LabelKeyDecorator("String.FittingGraph.CurveLabel.HtlInternal").GetString(Locale);
        }

        protected virtual Audiogram GetNonCorrectedAudiogram(NonCorrectedAudiogram nonCorrectedAudiogram)
        {
            // A null audiogram yields null, which GetCurves treats as having no markers.
            return nonCorrectedAudiogram?.AC;
        }

        protected virtual AudiogramType GetAudiogramType()
        {
            // The AC audiogram (the fine-tuned one, whose values give the markers) is used unless the session is set to use the in-situ audiogram.
            if (!ClientDataManager.GetUseInSituAudiogramSetting(FittingSessionId))
            {
                return AudiogramType.Ac;
            }
            return AudiogramType.InSitu;
        }
    }
}
