/*
 * Supplies the curves for the auto-fit calibration graph of one ear through a single calibration
 * curve factory, and the base class does the rest of the curve work. The constructor passes null
 * as the rationale to the base class. Only the configuration and the locale reach the factory. The
 * factory takes the Configuration at first access, so that same configuration object serves every
 * later read.
 */
using System.Collections.ObjectModel;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.GenieViews.FittingGraph.AutoFit;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    using System.Collections.Generic;
    using BusinessLogic.ResponseManager;

    internal class AutoFitCalibrationCurvesDataProvider : ResponseCurvesDataProvider
    {
        /// <summary>
        /// Null until UiCurvesFactories is first read, then holds the one-element collection for
        /// the provider's lifetime.
        /// </summary>
        private Collection<UiCurvesFactory> uiCurvesFactories;

        public AutoFitCalibrationCurvesDataProvider(IHighlightedAreaCurveCache selectedRangeCache,
                                             ITechnicalSettingsManager technicalSettingsManager,
                                             ITinnitusSupport tinnitusSupport,
                                             IResponseManager responseManager,
                                             IEnumerable<ResponseTypeNode> supportedResponses,
                                             GraphConfiguration configuration,
                                             StrictSide side,
                                             string fittingSessionId,
                                             string locale)
            : base(selectedRangeCache,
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

        /// <summary>
        /// The factory is created on first access and then reused. No calibration factors are passed
        /// (the factory takes none); it gets the provider's locale as its siblings do.
        /// </summary>
        protected override IEnumerable<UiCurvesFactory> UiCurvesFactories => this.uiCurvesFactories ??=
            [
                new AutoFitCalibrationCurvesFactory(
                    configuration: this.Configuration,
                    locale: this.Locale
                )
            ];
    }
}
