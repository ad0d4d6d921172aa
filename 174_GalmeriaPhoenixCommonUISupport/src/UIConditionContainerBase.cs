/*
 * Wraps a named UICondition whose evaluation returns a private bool. Register and Unregister use
 * an atomic flag, so a repeated call does nothing. Enable and Disable set the bool and call
 * Refresh only when the value actually changes. Unregister disables before removing the condition
 * from the catalog.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using System;
    using System.Threading;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;

    public abstract class UIConditionContainerBase : IUIConditionContainer
    {
        private readonly Lazy<IConditionCatalog> conditionCatalog;

        private readonly UICondition condition;

        /// <summary>
        /// 0 means not registered and 1 means registered; it is changed only through Interlocked,
        /// so exactly one of several competing calls goes ahead.
        /// </summary>
        private int registered;

        private bool conditionEvaluation;

        protected UIConditionContainerBase(string conditionName, Lazy<IConditionCatalog> conditionCatalog, IEventAggregator eventAggregator)
        {
            this.conditionCatalog = conditionCatalog;
            // The lambda reads the field each time the condition is evaluated, so it always
            // reflects the latest Enable or Disable call.
            this.condition = new UICondition(eventAggregator, conditionName, () => this.conditionEvaluation);
        }

        public void Register()
        {
            // CompareExchange returns the previous value, so 1 means the container was already
            // registered and nothing is done.
            if (Interlocked.CompareExchange(ref this.registered, 1, 0) == 1)
            {
                return;
            }

            this.condition.Register(this.conditionCatalog.Value);
        }

        public void Unregister()
        {
            if (Interlocked.CompareExchange(ref this.registered, 0, 1) == 0)
            {
                return;
            }

            // If the condition was enabled, it refreshes to false while still in the catalog.
            this.Disable();
            this.conditionCatalog.Value.UnregisterCondition(this.condition.Id);
        }

        public void Enable()
        {
            var oldValue = this.conditionEvaluation;

            this.conditionEvaluation = true;

            // A repeated Enable does not trigger a refresh.
            if (this.conditionEvaluation != oldValue)
            {
                this.condition.Refresh();
            }
        }

        public void Disable()
        {
            var oldValue = this.conditionEvaluation;

            this.conditionEvaluation = false;

            if (this.conditionEvaluation != oldValue)
            {
                this.condition.Refresh();
            }
        }
    }
}
