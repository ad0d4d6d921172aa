/*
 * Tracks the outcome of the latest Evteno status event and exposes it as two opposite named
 * conditions. Initialize registers EvtenoFailure and EvtenoSuccess with the condition catalog and
 * subscribes to EvtenoStatusEvent on the UI thread. The handler updates the single flag that both
 * conditions read and publishes a system event named after the new state.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core.Logging;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(IBusinessLogicEventHandler), IsSingleton = true)]
    internal class EvtenoStatusEventHandler : IBusinessLogicEventHandler
    {
        private readonly IConditionCatalog conditionCatalog;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Starts true so EvtenoSuccess holds and EvtenoFailure does not until the first status event
        /// arrives.
        /// </summary>
        private bool evtenoSuccess = true;
     

        [ImportingConstructor]
        public EvtenoStatusEventHandler(IConditionCatalog conditionCatalog, IEventAggregator eventAggregator)
        {
            this.conditionCatalog = conditionCatalog;
            this.eventAggregator = eventAggregator;
        }

        public void Initialize(Func<FittingContext> fittingContext)
        {
            conditionCatalog.RegisterCondition("EvtenoFailure", EvtenoFailure);
            conditionCatalog.RegisterCondition("EvtenoSuccess", EvtenoSuccess);
            eventAggregator.Subscribe<EvtenoStatusEvent>(OnEvtenoStatusEvent, EventThread.UiThread);
        }

        /// <summary>
        /// The argument is ignored; the result depends only on the last status event received.
        /// </summary>
        private bool EvtenoSuccess(object arg)
        {
            return evtenoSuccess;
        }

        private bool EvtenoFailure(object arg)
        {
            return !evtenoSuccess;
        }

        /// <summary>
        /// Update evtenoSuccess 
        /// Publish an event to update Feasibility state ticket Phoenix-69545
        /// </summary>
        /// <param name="evtenoStatusEvent">EvtenoStatusEvent object</param>
        private void OnEvtenoStatusEvent(EvtenoStatusEvent evtenoStatusEvent)
        {
            // Both Ok and IgnoredDueToBimodal count as success, and any other status counts as
            // failure. A system event is published on every status event, even when the flag keeps
            // its previous value.
            if (evtenoStatusEvent.EvtenoInfo.EvtenoStatus == EvtenoStatus.Ok || evtenoStatusEvent.EvtenoInfo.EvtenoStatus == EvtenoStatus.IgnoredDueToBimodal)
            {
                evtenoSuccess = true;
                eventAggregator.PublishSystemEvent("EvtenoSuccess");
            }
            else
            {
                evtenoSuccess = false;
                eventAggregator.PublishSystemEvent("EvtenoFailure");
            }
        }
    }
}
