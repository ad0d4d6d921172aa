/*
 * Draws the instrument response curve and links it to the selected input-level range. The source
 * response curve is chosen on each read from technical-measurement mode and the technical setting
 * for this session and side. Range support is on only when the configuration lists the highlighted
 * instrument response as highlightable. When a range is applied, matching curves receive it and
 * the others receive null.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class InstrumentResponseCurvesFactory : ResponseCurvesFactory
    {
        private readonly string fittingSessionId;
        private readonly StrictSide side;
        private readonly ITechnicalSettingsManager technicalSettingsManager;

        public InstrumentResponseCurvesFactory(
            ITechnicalSettingsManager technicalSettingsManager,
            GraphConfiguration configuration,
            string fittingSessionId,
            StrictSide side,
            string locale,
            Func<string, string> labelKeyDecorator = null)
            : base(configuration, locale, labelKeyDecorator)
        {
            this.technicalSettingsManager = technicalSettingsManager;
            this.fittingSessionId = fittingSessionId;
            this.side = side;
        }

        public override UiCurveType UiCurveType => UiCurveType.InstrumentResponse;

        /// <summary>
        /// Re-evaluated on each access, so a configuration change takes effect without rebuilding
        /// the factory.
        /// </summary>
        protected override bool SupportsSelectedRange => Configuration.HighlightableCurves.Contains(UiCurveType.HighlightedInstrumentResponse);

        public override void UpdateRange(PhoenixRange range, params Curve[] curves)
        {
            // Only curves whose CurveType string equals this factory's UiCurveType name are
            // touched. A matching curve whose input level Z does not fit the range is updated with
            // null instead of the range.
            curves.Where(c => c.CurveType == this.UiCurveType.ToString()).ForEach(i => i.Update(InputLevelMatches(range, i.Z) ? range : null));
        }

        protected override bool IsMatchingRangeValue(PhoenixRange range, params ResponseCurve[] responses)
        {
            // A null or empty response array passes null to InputLevelMatches. SingleOrDefault
            // throws if more than one response is passed.
            return InputLevelMatches(range, responses?.SingleOrDefault());
        }

        protected override CurveType SourceCurveType
        {
            get
            {
                // Outside technical mode, or with no setting or an unlisted mode, the result is
                // CurveType.Plain.
                if (this.Configuration.IsInTechnicalMeasurementsMode)
                {
                    // The setting is read on every access of the property, not cached.
                    var mode = technicalSettingsManager.GetSetting(fittingSessionId, side);

                    if (mode != null)
                    {
                        switch (mode)
                        {
                            case TechnicalMode.LowSound:
                                return CurveType.CurveINRLowSound;
                            case TechnicalMode.HighSound:
                                return CurveType.CurveINRHighSound;
                            case TechnicalMode.Activation:
                                return CurveType.CurveINRActivation;
                        }
                    }
                }

                return CurveType.Plain;
            }
        }
    }
}
