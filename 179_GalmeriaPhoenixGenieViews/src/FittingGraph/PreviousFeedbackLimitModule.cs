/*
 * Keeps the latest previous-feedback-limit data per fitting session id. It serves the data through
 * IPreviousFeedbackLimitCache. The cache is filled only by PreviousFeedbackLimitsDataChanged
 * events handled on the main thread after Initialize subscribes. Each update then publishes a
 * suggestion to redraw the PreviousFeedbackMargin curves.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Curve = Galmeria.Phoenix.CommonUI.Curve;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Exported as a singleton under both interfaces, so curve factories reading the cache see the
    /// same dictionary the event handler writes.
    /// </summary>
    [Export(typeof(IPreviousFeedbackLimitCache), typeof(IPhoenixModule), IsSingleton = true)]
    internal class PreviousFeedbackLimitModule : Module, IPreviousFeedbackLimitCache
    {
        /// <summary>
        /// Resolved lazily, so the fitting-session provider is first created when the first change
        /// event arrives.
        /// </summary>
        private readonly Lazy<IProvideFittingSession> provideFittingSession;

        private readonly Dictionary<string, PreviousFeedbackLimitData> previousFeedbackLimitCache =
            new Dictionary<string, PreviousFeedbackLimitData>();

        [ImportingConstructor]
        public PreviousFeedbackLimitModule(Lazy<IProvideFittingSession> provideFittingSession, IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.provideFittingSession = provideFittingSession;
        }

        public override void Initialize()
        {
            // Until this subscription runs, the cache stays empty and every lookup returns null.
            SubscribeToEvent<PreviousFeedbackLimitsDataChanged>(OnPreviousFeedbackDataChanged, EventThread.MainThread);
        }

        public PreviousFeedbackLimitData GetPreviousFeedbackLimitsData(string fittingSessionId)
        {
            // An unknown session id returns null rather than throwing. Callers such as the margin
            // factory treat null as "draw nothing".
            if (previousFeedbackLimitCache.TryGetValue(fittingSessionId, out var data))
            {
                return data;
            }

            return null;
        }

        /// <summary>
        /// A repeated session id overwrites the earlier entry, so only the latest data is kept.
        /// </summary>
        private void OnPreviousFeedbackDataChanged(PreviousFeedbackLimitsDataChanged e)
        {
            // Update the PreviousFeedbackLimitData
            previousFeedbackLimitCache[e.FittingSessionId] = e.Data;

            // Publish event
            var updateEvent = new UiCurvesUpdateSuggestedEvent
            {
                FittingSessionId = provideFittingSession.Value.SessionId,
                CurvesToUpdate = new[] { UiCurveType.PreviousFeedbackMargin }
            };
            
            // The redraw request names the session currently provided by provideFittingSession,
            // which is read at publish time.
            PublishEvent(updateEvent);
        }
    }
}
