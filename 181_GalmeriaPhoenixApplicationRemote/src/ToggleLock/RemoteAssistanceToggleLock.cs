/*
 * Combines all imported lock predicates into one IsLocked flag. When that flag changes, it
 * publishes RemoteAssistanceToggleLockStateChangedEvent. The getter also reports locked while a
 * catalog condition for a connecting request is true.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.ToggleLock.Predicates;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.ToggleLock;

[Export(typeof(IRemoteAssistanceToggleLock), IsSingleton = false)]
public class RemoteAssistanceToggleLock: IRemoteAssistanceToggleLock
{
    private readonly Lazy<IEventAggregator> eventAggregator;
    private readonly Lazy<IConditionCatalog> conditionCatalog;
    private readonly Lazy<IRemoteAssistanceToggleLockPredicate>[] predicates;
    private bool isLocked;

    [ImportingConstructor]
    public RemoteAssistanceToggleLock(
        Lazy<IEventAggregator> eventAggregator,
        Lazy<IConditionCatalog> conditionCatalog,
        Lazy<IRemoteAssistanceToggleLockPredicate>[] predicates)
    {
        this.eventAggregator = eventAggregator;
        this.conditionCatalog = conditionCatalog;
        this.predicates = predicates;
    }
    
    private void UpdateIsLocked(object? sender, EventArgs e)
    {
        // OR over all predicates, so one locked predicate locks the toggle. With an empty array
        // the result is false.
        IsLocked = predicates.Any(x => x.Value.IsLocked);
    }

    public void Initialize()
    {
        foreach (var predicate in predicates)
        {
            // Subscribes before Initialize, so a change raised during a predicate's initialization
            // still reaches UpdateIsLocked.
            predicate.Value.IsLockedChanged+=UpdateIsLocked;
            predicate.Value.Initialize();
        }
    }

    public void Cleanup()
    {
        foreach (var predicate in predicates)
        {
            predicate.Value.Cleanup();
            predicate.Value.IsLockedChanged-=UpdateIsLocked;
        }
    }
    
    public bool IsLocked
    {
        get
        {
            // The catalog condition is checked only when no predicate holds the lock. Its result
            // is returned without being stored, so it never triggers the change event.
            if (!isLocked && conditionCatalog.Value.TryGetCondition("DetectConnectCommandWrapper.ConnectingRequestInProgress",out var condition))
        {
                return condition(null);
            }

            return isLocked;
        }
        private set
        {
            if (isLocked == value)
            {
                return;
            }

            isLocked = value;

            // Published only on a real change; RemoteAssistanceToggleModule refreshes its command
            // when it receives this.
            eventAggregator.Value
                .Publish(new RemoteAssistanceToggleLockStateChangedEvent { IsLocked = value });
        }
    }
}
