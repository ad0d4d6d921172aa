/*
 * Frequency curve provider for limit curves: maximum instrument response, feedback margin and
 * previous feedback margin. The configuration's show flags decide which factories exist the first
 * time UiCurvesFactories is read; the list is then reused and may be empty. The provider's caches,
 * trimmer manager and tinnitus support are only handed on to those factories. Response definitions
 * built by the base class get a stimulus of 50 for the uncomfortable-level gain curve type and 0
 * for any other.
 */
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.CoreContract;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;

using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Galmeria.Phoenix.CommonUI.Support;


namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class LimitCurvesDataProvider : FrequencyCurvesDataProvider
    {
        private readonly IFeedbackSourceCache feedbackLimitSourceCache;
        private readonly ITrimmerManager trimmerManager;
        private readonly ITinnitusSupport tinnitusSupport;
        private readonly IPreviousFeedbackLimitCache previousFeedbackLimitsCache;
        private Collection<UiCurvesFactory> uiCurvesFactories;

        public LimitCurvesDataProvider(IHighlightedAreaCurveCache selectedRangeCache, IResponseManager responseManager,
            IFeedbackSourceCache feedbackLimitSourceCache, ITrimmerManager trimmerManager, ITinnitusSupport tinnitusSupport,
            IPreviousFeedbackLimitCache previousFeedbackLimitsCache,
            IEnumerable<ResponseTypeNode> supportedResponses, GraphConfiguration configuration,
            StrictSide side, string fittingSessionId, string locale, Func<string, string> labelKeyDecorator = null)
            : base(selectedRangeCache, responseManager, supportedResponses, configuration, side, fittingSessionId, locale, labelKeyDecorator)
        {
            this.feedbackLimitSourceCache = feedbackLimitSourceCache;
            this.trimmerManager = trimmerManager;
            this.tinnitusSupport = tinnitusSupport;
            this.previousFeedbackLimitsCache = previousFeedbackLimitsCache;
        }

        protected override IEnumerable<UiCurvesFactory> UiCurvesFactories
        {
            get
            {
                // Built once, on first read; show flags that change later do not add or remove
                // factories.
                if (uiCurvesFactories == null)
                {
                    uiCurvesFactories = new Collection<UiCurvesFactory>();

                    // Factories are listed in the order they are added: max response, then
                    // feedback, then previous feedback.
                    if (Configuration.ShowMaxResponse)
                    {
                        uiCurvesFactories.Add(GetInstrumentResponseMaxCurvesFactory());
                    }

                    if (Configuration.ShowFeedback)
                    {
                        uiCurvesFactories.Add(GetFeedbackMarginCurvesFactory());
                    }

                    if (Configuration.ShowPreviousFeedback)
                    {
                        // Unlike the feedback factory, this one is not given the label key
                        // decorator.
                        uiCurvesFactories.Add(new PreviousFeedbackMarginCurvesFactory(this.tinnitusSupport, this.previousFeedbackLimitsCache, this.Configuration, this.Side, this.FittingSessionId, this.Locale));
                    }
                }

                return uiCurvesFactories;
            }
        }

        protected override ResponseDefinition CreateResponseDefinition(CurveType curveType)
        {
            var responseDefinition = base.CreateResponseDefinition(curveType);

            // UncomfortableLevelGainStimulus gets 50; every other curve type gets 0.
            responseDefinition.Stimuli = curveType == CurveType.UncomfortableLevelGainStimulus ? 50 : 00;

            return responseDefinition;
        }

        /// <summary>
        /// Being virtual, a subclass can replace the factory used when ShowFeedback is set; this
        /// default passes the label key decorator through.
        /// </summary>
        protected virtual FeedbackMarginCurvesFactory GetFeedbackMarginCurvesFactory()
        {
             return new FeedbackMarginCurvesFactory(this.feedbackLimitSourceCache, this.trimmerManager, this.tinnitusSupport, Configuration,
                 Side, FittingSessionId, Locale, LabelKeyDecorator);
        }

        /// <summary>
        /// Being virtual, a subclass can replace the factory used when ShowMaxResponse is set.
        /// </summary>
        protected virtual InstrumentResponseMaxCurvesFactory GetInstrumentResponseMaxCurvesFactory()
        {
            return new InstrumentResponseMaxCurvesFactory(this.Configuration, this.Locale);
        }
    }
}
