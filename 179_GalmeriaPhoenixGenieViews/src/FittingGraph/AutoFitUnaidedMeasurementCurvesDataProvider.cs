/*
 * Supplies the UI curve factory for the auto-fit unaided measurement graph of one ear, passing
 * null as the rationale to the base class. On screen, the collection holds one unaided measured
 * factory. For a print graph it stays empty, so this provider supplies no factories there. The
 * collection is built once and then reused.
 */
namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.ResponseManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
    using Galmeria.Phoenix.GenieViews.FittingGraph.AutoFit;

    internal class AutoFitUnaidedMeasurementCurvesDataProvider : ResponseCurvesDataProvider
    {
        /// <summary>
        /// Null until the first read of UiCurvesFactories, then kept for the provider's lifetime.
        /// </summary>
        private Collection<UiCurvesFactory> uiCurvesFactories;

        public AutoFitUnaidedMeasurementCurvesDataProvider(IHighlightedAreaCurveCache selectedRangeCache,
                                                           ITechnicalSettingsManager technicalSettingsManager,
                                                           ITinnitusSupport tinnitusSupport,
                                                           IResponseManager responseManager,
                                                           IEnumerable<ResponseTypeNode> supportedResponses,
                                                           GraphConfiguration configuration,
                                                           StrictSide side,
                                                           string fittingSessionId,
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
                null,
                locale)
        {
        }

        protected override IEnumerable<UiCurvesFactory> UiCurvesFactories
        {
            get
            {
                // IsPrintGraph is checked only during this first build. Changing it later does not
                // alter the cached collection, which may be empty but is not null from here on.
                if (this.uiCurvesFactories == null)
                {
                    this.uiCurvesFactories = new Collection<UiCurvesFactory>();
                    if (this.Configuration.IsPrintGraph == false)
                    {
                        this.uiCurvesFactories.Add(new AutoFitUnaidedMeasuredCurvesFactory(configuration: this.Configuration, locale: this.Locale));
                    }
                }

                return this.uiCurvesFactories;
            }
        }
    }
}
