/*
 * Gives data objects an event aggregator and raises property changes on their
 * [LanguageChangeAware] members when an ApplicationLanguageChangedEvent arrives. Only the
 * constructor that takes an aggregator subscribes; after the parameterless one the aggregator is
 * null, so subscribing, unsubscribing and publishing all do nothing. Stopping the refresh must
 * pass the same private handler that was subscribed, which
 * UnsubscribeApplicationLanguageChangedEvent does.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Data object whose [LanguageChangeAware] members are refreshed when the application language changes.
    /// </summary>
    public abstract class PhoenixLanguageAwareBase : NotifyPropertyChanged
    {
        private readonly Lazy<IEventAggregator> eventAggregator;

        protected PhoenixLanguageAwareBase()
        {
        }

        protected PhoenixLanguageAwareBase(Lazy<IEventAggregator> eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            // Reading EventAggregator here takes the lazy value, so the aggregator is created
            // during construction; the UI thread option makes the refresh run there.
            SubscribeToEvent<ApplicationLanguageChangedEvent>(OnApplicationLanguageChanged, EventThread.UIThread);
        }

        protected IEventAggregator EventAggregator => eventAggregator?.Value;

        protected void SubscribeToEvent<TEvent>(Action<TEvent> action, EventThread threadOption = EventThread.Publisher) where TEvent : PhoenixEvent<TEvent>, new()
        {
            // The null-conditional makes these helpers no-ops on an object built without an
            // aggregator, instead of throwing.
            EventAggregator?.Subscribe(action, threadOption);
        }

        protected void UnsubscribeFromEvent<TEvent>(Action<TEvent> action) where TEvent : PhoenixEvent<TEvent>, new()
        {
            EventAggregator?.Unsubscribe(action);
        }

        protected void PublishEvent<TEvent>(TEvent eventToPublish) where TEvent : PhoenixEvent<TEvent>, new()
        {
            EventAggregator?.Publish(eventToPublish);
        }

        /// <summary>
        /// Stops the language refresh; the unsubscription runs on the UI thread when a context is given.
        /// </summary>
        protected void UnsubscribeApplicationLanguageChangedEvent(IUiSynchronizationContext synchronizationContext)
        {
            if (synchronizationContext == null)
            {
                // The same method group as on subscribing is passed, so the aggregator can match
                // and remove that handler.
                UnsubscribeFromEvent<ApplicationLanguageChangedEvent>(OnApplicationLanguageChanged);
                return;
            }

            synchronizationContext.Post(() => UnsubscribeFromEvent<ApplicationLanguageChangedEvent>(OnApplicationLanguageChanged));
        }

        protected virtual void OnLanguageChanged()
        {
            // An override that does not call this base stops the decorated members from being
            // refreshed.
            RaisePropertyChangedOnDecoratedMembers(typeof(LanguageChangeAwareAttribute));
        }

        private void OnApplicationLanguageChanged(ApplicationLanguageChangedEvent languageChangedEvent)
        {
            OnLanguageChanged();
        }
    }
}
