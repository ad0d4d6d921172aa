// Stand-in for Prism.Core (Prism.Events): only the members the project calls.
namespace Prism.Events
{
    /// <summary>A subscription that can hand out the action to run on publish.</summary>
    public interface IEventSubscription
    {
        SubscriptionToken SubscriptionToken { get; set; }

        /// <summary>Null when the subscriber is gone, so the subscription can be pruned.</summary>
        Action<object[]> GetExecutionStrategy();
    }

    /// <summary>Calls the subscriber on the publisher's thread when the filter lets the payload through.</summary>
    public class EventSubscription<TPayload> : IEventSubscription
    {
        private readonly IDelegateReference actionReference;
        private readonly IDelegateReference filterReference;

        public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
        {
            this.actionReference = actionReference ?? throw new ArgumentNullException(nameof(actionReference));
            this.filterReference = filterReference;
        }

        public Action<TPayload> Action => (Action<TPayload>)actionReference.Target;

        public Predicate<TPayload> Filter => (Predicate<TPayload>)filterReference?.Target;

        public SubscriptionToken SubscriptionToken { get; set; }

        public virtual Action<object[]> GetExecutionStrategy()
        {
            var action = Action;
            if (action == null)
            {
                return null;
            }

            var filter = Filter;
            if (filterReference != null && filter == null)
            {
                return null;
            }

            return arguments =>
            {
                var argument = arguments != null && arguments.Length > 0 && arguments[0] != null ? (TPayload)arguments[0] : default;
                if (filter == null || filter(argument))
                {
                    InvokeAction(action, argument);
                }
            };
        }

        public virtual void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            action(argument);
        }
    }

    /// <summary>Posts the call to the synchronization context the event aggregator was created on.</summary>
    public class DispatcherEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        private readonly SynchronizationContext syncContext;

        public DispatcherEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference, SynchronizationContext context)
            : base(actionReference, filterReference)
        {
            syncContext = context;
        }

        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            syncContext.Post(o => action((TPayload)o), argument);
        }
    }

    /// <summary>Runs the call on a thread-pool thread.</summary>
    public class BackgroundEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        public BackgroundEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
            : base(actionReference, filterReference)
        {
        }

        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            Task.Run(() => action(argument));
        }
    }
}
