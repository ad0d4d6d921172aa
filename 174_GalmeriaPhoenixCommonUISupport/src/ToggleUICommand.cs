/*
 * Base for hierarchical UI items that carry one toggle command: subclasses supply the execute and
 * can-execute logic plus initialization and event wiring, and the command is shown while
 * IsAvailable holds, which starts true.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public abstract class ToggleUICommand : HierarchicalUIData
    {
        public ToggleUICommand(Lazy<IEventAggregator> eventAggregator) : base(eventAggregator)
        {
            IsAvailable = true;
            // The delegates bind to the subclass overrides, which run only when the command is
            // invoked.
            ToggleCommand = new UICommand(Execute, CanExecute, IsToggleAvailable);
        }

        public UICommand ToggleCommand { get; }

        protected virtual bool IsToggleAvailable()
        {
            return IsAvailable;
        }

        public abstract void Initialize();

        public abstract void SubscribeToEvents();

        public abstract void UnsubscribeFromEvents();

        protected abstract bool CanExecute();

        protected abstract void Execute();
    }
}
