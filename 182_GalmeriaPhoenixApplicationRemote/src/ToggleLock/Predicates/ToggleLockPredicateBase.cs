/*
 * Base class for toggle-lock predicates that recompute their locked flag whenever a given event
 * type is published. Initialize subscribes to TEvent and takes a first reading of IsLockedImpl;
 * each published event repeats that reading, and Cleanup unsubscribes. IsLockedChanged fires only
 * when the stored value actually flips.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.ToggleLock.Predicates;

public abstract class ToggleLockPredicateBase<TEvent> : IRemoteAssistanceToggleLockPredicate
    where TEvent : PhoenixEvent<TEvent>, new()
{
    private bool locked;

    private readonly Lazy<IEventAggregator> eventAggregator;

    public ToggleLockPredicateBase(Lazy<IEventAggregator> eventAggregator)
    {
        this.eventAggregator = eventAggregator;
    }

    protected abstract bool IsLockedImpl { get; }

    public bool IsLocked
    {
        get => locked;
        protected set
        {
            if (locked == value)
            {
                return;
            }

            locked = value;
            IsLockedChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public event EventHandler IsLockedChanged;

    public virtual void Initialize()
    {
        eventAggregator.Value.Subscribe<TEvent>(HandleChange, EventThread.PublisherThread);
        // Reading once here sets the state without waiting for the first event.
        IsLocked = IsLockedImpl;
    }

    public virtual void Cleanup()
    {
        eventAggregator.Value.Unsubscribe<TEvent>(HandleChange);
    }

    private void HandleChange(TEvent e)
    {
        IsLocked = IsLockedImpl;
    }
}
