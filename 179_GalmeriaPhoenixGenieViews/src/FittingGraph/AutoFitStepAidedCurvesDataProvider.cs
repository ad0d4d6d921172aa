/*
 * Supplies the UI curve factories for the aided step of auto-fit for one ear, and the base class
 * turns them into curves. The factory list is built on the first read of UiCurvesFactories and
 * cached. It holds a target response factory and an aided response factory. It also holds an aided
 * initial response factory when the manual measurement tab was not selected at that first read.
 */
using System.Collections.ObjectModel;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    using System.Collections.Generic;
    using BusinessLogic;
    using CommonUI.Support;
    using CommonUI.Support.AutoFit;
    using CommonUI.Support.Tinnitus;
    using Preferences;

    internal class AutoFitStepAidedCurvesDataProvider : ResponseCurvesDataProvider
    {
        /// <summary>
        /// Asked for the manual tab state each time UiCurvesFactories is read.
        /// </summary>
        private readonly IAutoFitPreferenceManager preferenceManager;

        private Collection<UiCurvesFactory> uiCurvesFactories;

        public AutoFitStepAidedCurvesDataProvider(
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
                // Read on every access but used only while the list is built. Switching tabs after
                // the first read leaves the cached factories unchanged, and an initial factory,
                // once added, stays.
                var isManualMeasurementTabSelected = this.preferenceManager.IsManualTabSelected();
                if (this.uiCurvesFactories == null)
                {
                    this.uiCurvesFactories = new Collection<UiCurvesFactory>
                    {
                        new TargetResponseCurvesFactory(configuration: this.Configuration, rationale: this.Rationale, locale: this.Locale),
                        new AidedResponseCurvesFactory(configuration: this.Configuration, locale: this.Locale)
                    };
                    // The target and aided factories are always present, whatever the tab state.
                    if (isManualMeasurementTabSelected == false)
                    {
                        this.uiCurvesFactories.Add(new AidedInitialResponseCurvesFactory(configuration: this.Configuration, locale: this.Locale));
                    }
                }
                return this.uiCurvesFactories;
            }
        }
    }
}
