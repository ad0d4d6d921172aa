/*
 * Base for graph header providers. It holds a lazily resolved event aggregator and the
 * HeaderUpdateSuggested event that derived classes raise when their header text may be stale.
 * Initialize subscribes to instrument-settings requery events and Uninitialize unsubscribes.
 * Overrides must call the base versions so this subscription is paired correctly.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public abstract class GraphHeaderProviderBase : IGraphHeaderProvider
    {
        private readonly Lazy<IEventAggregator> eventAggregator;

        /// <summary>
        /// Starts with a no-op handler, so raising it with no subscribers does nothing instead of
        /// failing.
        /// </summary>
        public event EventHandler HeaderUpdateSuggested = delegate { };

        protected GraphHeaderProviderBase(Lazy<IEventAggregator> eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        protected void RaiseHeaderUpdateSuggestedEvent()
        {
            HeaderUpdateSuggested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Resolves the lazy aggregator on first access, so derived classes should use it only from
        /// Initialize onward.
        /// </summary>
        protected IEventAggregator EventAggregator => eventAggregator.Value;

        public abstract string GetHeader(string sessionId, StrictSide side);

        public virtual void Initialize()
        {
            eventAggregator.Value.Subscribe<InstrumentSettingsRequerySuggestedEvent>(OnSettingsRequerySuggested);
        }

        public virtual void Uninitialize()
        {
            eventAggregator.Value.Unsubscribe<InstrumentSettingsRequerySuggestedEvent>(OnSettingsRequerySuggested);
        }
        
        private void OnSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
            RaiseHeaderUpdateSuggestedEvent();
        }
    }
}
