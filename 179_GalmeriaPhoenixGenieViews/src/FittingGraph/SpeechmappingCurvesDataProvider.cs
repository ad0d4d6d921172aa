/*
 * Supplies curve data for the speechmapping view of one side, building on the response-curve
 * provider. It fixes the set of UI curve factories (LTASS, speech banana, target and MPO target
 * curves) on first use. Every response definition is filtered through a lazily created
 * CanAddAutoFitAidedCurve checker, whose cache is refreshed at the start of each UpdateCurves
 * call. When curve updates come from both business-logic and UI curves, the two results are merged
 * by the speechmapping-specific processor. Timed sections are wrapped in performance sensors named
 * after this class.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.GenieViews.FittingGraph.AutoFit.Speechmapping;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class SpeechmappingCurvesDataProvider : ResponseCurvesDataProvider
    {
        private const string PerformanceSensorName = "SpeechmappingCurvesDataProvider";

        private Collection<UiCurvesFactory> uiCurvesFactories;
        private readonly IAutoFitManager autoFitManager;
        private CanAddAutoFitAidedCurve canAddAidedCurve;

        /// <summary>
        /// Created on first access from the session id, the side, and the input levels and
        /// speechmapping curves configured at that moment. Later changes to those configuration
        /// values do not rebuild it.
        /// </summary>
        private CanAddAutoFitAidedCurve CanAddAidedCurve
        {
            get
            {
                canAddAidedCurve = canAddAidedCurve ?? new CanAddAutoFitAidedCurve(FittingSessionId, Side, Configuration.InputLevels, Configuration.SpeechmappingCurves, autoFitManager);
                return canAddAidedCurve;
            }
        }

        public SpeechmappingCurvesDataProvider(
            IHighlightedAreaCurveCache selectedRangeCache,
            ITechnicalSettingsManager technicalSettingsManager,
            IAutoFitManager autoFitManager,
            IResponseManager responseManager,
            ITinnitusSupport tinnitusSupport,
            IEnumerable<ResponseTypeNode> supportedResponses,
            GraphConfiguration configuration,
            StrictSide side,
            string fittingSessionId,
            Rationale rationale,
            string locale,
            System.Func<string, string> labelKeyDecorator = null)
            : base(selectedRangeCache, technicalSettingsManager, tinnitusSupport, responseManager, supportedResponses, configuration, side, fittingSessionId, rationale, locale, labelKeyDecorator)
        {
            this.autoFitManager = autoFitManager;
        }

        protected override IEnumerable<UiCurvesFactory> UiCurvesFactories
        {
            get
            {
                using (this.Sensor("UiCurvesFactories"))
                {
                    if (uiCurvesFactories != null)
                    {
                        return uiCurvesFactories;
                    }

                    // Read once, when the factories are first built, so the cached collection
                    // keeps this rationale name even if the selection changes later. A null
                    // selection yields rationales with a null name.
                    var selectedRationale = autoFitManager.GetSelectedRationale(FittingSessionId)?.Name;

                    uiCurvesFactories = new Collection<UiCurvesFactory>
                    {
                        new InitialLtassCurveFactory(Configuration, Locale),
                        new VerificationLtassCurveFactory(Configuration, Locale),
                        new InitialSpeechBananaCurveFactory(Configuration, Locale),
                        new VerificationSpeechBananaCurveFactory(Configuration, Locale),
                        new TargetResponseSpeechmappingCurvesFactory(Configuration, new Rationale { Name = selectedRationale }, Locale),
                        new MpoTargetResponseSpeechmappingCurvesFactory(Configuration, new Rationale { Name = selectedRationale }, Locale)
                    };

                    return uiCurvesFactories;
                }
            }
        }

        public override CurvesUpdateResult UpdateCurves(string[] updatedCurves, Curve[] curves)
        {
            // The checker's cache is refreshed before the base update, so any filtering done after
            // this point works from the refreshed cache.
            CanAddAidedCurve.RefreshCache();
            return base.UpdateCurves(updatedCurves, curves);
        }

        protected override IEnumerable<ResponseDefinition> CreateResponseDefinitions(UiCurvesFactory factory)
        {
            using (this.Sensor("CreateResponseDefinitions"))
            {
                // ToArray runs the base enumeration inside the sensor. The where filter below is
                // deferred, so CanAddCurve is evaluated only when the caller enumerates the
                // result, outside the timed block, and again on each enumeration.
                var definitions = base.CreateResponseDefinitions(factory).ToArray();

                var response = from definition in definitions where CanAddAidedCurve.CanAddCurve(definition.Stimuli, factory.UiCurveType) select definition;
                return response;
            }
        }

        protected override FrequencyCurvesDataProvider.BlCurvesUpdateResult ProcessUpdatingCurves(
            FrequencyCurvesDataProvider.BlCurvesUpdateResult dataUpdatedByBlCurves,
            FrequencyCurvesDataProvider.BlCurvesUpdateResult dataUpdatedByUiCurves)
        {
            var updateResult = dataUpdatedByBlCurves;
            // Without UI-curve changes, the business-logic result is returned unchanged. Otherwise
            // both sets of new, removed and updated curves are merged and repacked into a single
            // result. In that case the business-logic result must be non-null, because its members
            // are read directly.
            if (dataUpdatedByUiCurves != null)
            {
                var result = CommonUI.Support.CurveSupport.CurvesUpdateResultProcessor.ProcessSpeechmappingResult(
                    dataUpdatedByBlCurves.NewCurves, dataUpdatedByBlCurves.RemovedCurves, dataUpdatedByBlCurves.UpdatedCurves,
                    dataUpdatedByUiCurves.NewCurves, dataUpdatedByUiCurves.RemovedCurves, dataUpdatedByUiCurves.UpdatedCurves);
                updateResult = new FrequencyCurvesDataProvider.BlCurvesUpdateResult(result.NewCurves, result.RemovedCurves, result.UpdatedCurves);
            }

            return updateResult;
        }

        private System.IDisposable Sensor(string name)
        {
            return this.Logger<SpeechmappingCurvesDataProvider>().CreatePerformanceSensor(PerformanceSensorName, name);
        }
    }
}
