/*
 * Variant of HtlInternalCurvesFactory for uncomfortable loudness levels. It takes the UclInternal
 * source curve, uses the Ucl audiogram type and reads the UCL part of a non-corrected audiogram.
 * Its label and tooltip name the UCL audiogram type in place of the base factory's texts.
 */
using System;
using System.Globalization;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using static Galmeria.Phoenix.CommonUI.PhoenixStringExtension;
using Phx = Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class UclInternalCurvesFactory : HtlInternalCurvesFactory
    {
        public UclInternalCurvesFactory(IClinicalDataManager clientDataManager, GraphConfiguration configuration,
            IAudiogramGraphConfig audiogramGraphConfig, StrictSide side, string locale, string fittingSessionId,
            Func<string, string> labelKeyDecorator = null)
            : base(clientDataManager, configuration, audiogramGraphConfig, side, locale, fittingSessionId, labelKeyDecorator)
        {
        }

        public override UiCurveType UiCurveType => UiCurveType.UclInternal;

        protected override Phx.CurveType SourceCurveType => Phx.CurveType.UclInternal;

        protected override AudiogramType AudiogramType => AudiogramType.Ucl;

        /// <summary>
        /// Selects the UCL audiogram from the non-corrected set.
        /// </summary>
        protected override Phx.Audiogram GetNonCorrectedAudiogram(NonCorrectedAudiogram nonCorrectedAudiogram) => nonCorrectedAudiogram.UCL;

        /// <summary>
        /// The tooltip puts the localized UCL audiogram-type name and the point text into a
        /// two-slot format. The point text uses the configuration's default Y unit because null is
        /// passed.
        /// </summary>
        protected override Func<Point, string> ResolveToolTip()
        {
            return (point) =>
            {
                var audiogramTypeToolTip = "String.Common.AudiogramType.Ucl".GetString(Locale);
                var pointToolTip = GetPointToolTip(point, null);
                var toolTipFormat = "String.FittingGraph.ToolTip.CurveType.Format(CurveType.Point)".GetString(Locale);
                return string.Format(CultureInfo.CurrentCulture, toolTipFormat, audiogramTypeToolTip, pointToolTip);
            };
        }

        /// <summary>
        /// The label always uses the UCL audiogram-type key, passed through the decorator, and
        /// ignores the response curve it receives.
        /// </summary>
        protected override Func<string> ResolveLabel(BusinessLogic.ResponseManager.ResponseCurve responseCurve)
        {
            return () =>
            {
                return LabelKeyDecorator("String.Common.AudiogramType.Ucl")
                    .GetString(Locale);
            };
        }
    }
}
