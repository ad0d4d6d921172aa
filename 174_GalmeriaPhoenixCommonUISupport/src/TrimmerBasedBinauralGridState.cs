/*
 * Holds the state of a binaural grid: a grid registers itself, and subclasses load and persist
 * state through the grid's left, right and side-coupling data. A nested disposable lock shares a
 * counter with this state. Persisting runs only when a lock taken with persistence is disposed and
 * brings that counter back to zero.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.CommonUI.Support;

public abstract class TrimmerBasedBinauralGridState<T> : PhoenixLanguageAwareBase
{
    /// <summary>
    /// These read through the registered grid, so Register must run before any of them is used.
    /// </summary>
    protected TrimmerBasedGridData Left => Grid.Left;
    protected TrimmerBasedGridData Right => Grid.Right;
    protected SideCouplingData SideCoupling => Grid.SideCoupling;

    public void Register(TrimmerBasedBinauralGrid<T> grid) =>
        Grid = grid;

    public abstract void LoadGridState();
    public abstract void PersistHCPGridState();

    protected TrimmerBasedBinauralGridState(Lazy<IEventAggregator> eventAggregator)
        : base(eventAggregator)
    {
    }

    public virtual void SubscribeToEvents() =>
        SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged);

    public virtual void UnsubscribeFromEvents() =>
        UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);

    protected virtual void OnPreferenceChanged(PreferenceChangedEvent e)
    {
    }

    private TrimmerBasedBinauralGrid<T> Grid { get; set; }

    /// <summary>
    /// Counts the locks not yet disposed; two nested locks give 2.
    /// </summary>
    protected int LockCount { get; private set; }

    public Lock AcquireLockAndPersist() => new(this, true);

    public Lock AcquireLock() => new(this, false);

    public sealed class Lock : IDisposable
    {
        private readonly TrimmerBasedBinauralGridState<T> trimmerBasedBinauralGridState;
        private readonly bool persist;

        internal Lock(TrimmerBasedBinauralGridState<T> trimmerBasedBinauralGridState, bool persist)
        {
            this.trimmerBasedBinauralGridState = trimmerBasedBinauralGridState;
            this.trimmerBasedBinauralGridState.LockCount++;

            this.persist = persist;
        }

        public void Dispose()
        {
            trimmerBasedBinauralGridState.LockCount--;

            // If a persisting inner lock is disposed while an outer lock is still open, the count
            // is 1 and nothing is saved.
            if (trimmerBasedBinauralGridState.LockCount == 0 && persist)
            {
                trimmerBasedBinauralGridState.PersistHCPGridState();
            }
        }
    }
}
