using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A named condition of the UI whose value a view model or module computes. Registered in the application's
    /// condition catalog under its id; Refresh asks the application state machine to re-evaluate the transitions
    /// that depend on it.
    /// </summary>
    public class UICondition
    {
        private readonly IEventAggregator eventAggregator;
        private readonly Func<bool> evaluate;

        public UICondition(IEventAggregator eventAggregator, string id, Func<bool> evaluate)
        {
            this.eventAggregator = eventAggregator;
            Id = id;
            this.evaluate = evaluate;
        }

        public string Id { get; }

        public void Register(IConditionCatalog conditionCatalog)
        {
            conditionCatalog.RegisterCondition(Id, _ => evaluate());
        }

        public void Refresh()
        {
            eventAggregator?.Publish(new ApplicationStateTransitionsForConditionRefreshSuggestedEvent { ConditionId = Id });
        }
    }
}
