/*
 * Supplies the UI curve factories for the finish step of auto-fit for one ear, chosen from
 * auto-fit preferences and the graph configuration. The list is built on the first read of
 * UiCurvesFactories and cached, so preference changes made afterwards do not alter it. A target
 * response factory always comes first. Unless the measurement for this ear was discarded, it is
 * followed by either a manual or an automatic aided factory, and optionally by an aided initial
 * factory.
 */
namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using BusinessLogic;
    using CommonUI;
    using CommonUI.Support;
    using CommonUI.Support.AutoFit;
    using CommonUI.Support.Tinnitus;

    internal class AutoFitStepFinishCurvesDataProvider : ResponseCurvesDataProvider
    {
        private readonly IAutoFitPreferenceManager preferenceManager;

        private Collection<UiCurvesFactory> uiCurvesFactories;

        public AutoFitStepFinishCurvesDataProvider(
            IHighlightedAreaCurveCache selectedRangeCache,
            ITechnicalSettingsManager technicalSettingsManager,
            ITinnitusSupport tinnitusSupport,
            Galmeria.Phoenix.BusinessLogic.ResponseManager.IResponseManager responseManager,
            IAutoFitPreferenceManager preferenceManager,
            IEnumerable<Galmeria.Phoenix.BusinessLogic.ResponseManager.ResponseTypeNode> supportedResponses,
            GraphConfiguration configuration,
            StrictSide side,
            string fittingSessionId,
            Rationale rationale,
            string locale)
            : base(
                selectedRangeCache,
                technicalSettingsManager,
                tinnitusSupport,
                responseManager,
                supportedResponses,
                configuration,
                side,
                fittingSessionId,
                rationale,
                locale)
        {
            this.preferenceManager = preferenceManager;
        }

        protected override IEnumerable<UiCurvesFactory> UiCurvesFactories
        {
            get
            {
                // All four preferences are queried on every read, though only the first read,
                // which builds the list, uses them.
                var isManualMeasurementValid = this.preferenceManager.IsManualMeasurementValid();
                var isManualMeasurementCredible = this.preferenceManager.GetFinishStepManualMeasurementSelection(this.Side);
                var isManualMeasurementTabSelected = this.preferenceManager.IsManualTabSelected();
                var isFitDiscarded = this.preferenceManager.GetDiscardAutoFitMeasurement(this.Side);

                if (this.uiCurvesFactories == null)
                {
                    this.uiCurvesFactories = new Collection<UiCurvesFactory>
                    {
                        new TargetResponseCurvesFactory(configuration: this.Configuration, rationale: this.Rationale, locale: this.Locale),
                    };

                    // A discarded fit leaves only the target curve.
                    if (isFitDiscarded == false)
                    {
                        // Manual wins when the manual measurement is valid and initial
                        // measurements are shown, or when it was selected for this ear. For
                        // example, a valid measurement with ShowAutoFitInitialMeasurement off and
                        // no selection gives the automatic factory.
                        if ((isManualMeasurementValid && this.Configuration.ShowAutoFitInitialMeasurement) || isManualMeasurementCredible)
                        {
                            this.uiCurvesFactories.Add(new AidedManualResponseCurvesFactory(configuration: this.Configuration, locale: this.Locale));
                        }
                        else
                        {
                            this.uiCurvesFactories.Add(new AidedAutomaticResponseCurvesFactory(configuration: this.Configuration, locale: this.Locale));
                        }

                        // The initial curve does not depend on the manual or automatic choice
                        // above; it needs both the configuration switch on and the manual tab not
                        // selected.
                        if (this.Configuration.ShowAutoFitInitialMeasurement && isManualMeasurementTabSelected == false)
                        {
                            this.uiCurvesFactories.Add(new AidedInitialResponseCurvesFactory(configuration: this.Configuration, locale: this.Locale));
                        }
                    }
                }

                return this.uiCurvesFactories;
            }
        }
    }
}
