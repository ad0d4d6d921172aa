/*
 * Closes one notification, identified by NotificationToken, in response to events.
 * SubscribeToEvents calls RegisterClosingEvents, where subclasses call the helpers below. CloseOn
 * closes on any matching event. CloseIfNotRelevantOn also requires ShouldCloseNotification to
 * return true. SubscribeToEvent attaches a custom handler. Each helper reads the event aggregator
 * lazily when it is called.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.NotificationCenter;

namespace Galmeria.Phoenix.CommonUI.Support.Notifications
{
	public abstract class NotificationLifetimeManagerBase : INotificationLifetimeManager
	{
		protected INotificationTokensProvider NotificationTokensProvider => notificationTokensProvider.Value;
		protected IFittingSupport FittingSupport => fittingSupport.Value;
		protected readonly Lazy<INotificationService> notificationService;
		private readonly Lazy<INotificationTokensProvider> notificationTokensProvider;
		private readonly Lazy<IFittingSupport> fittingSupport;
		private readonly Lazy<IEventAggregator> eventAggregator;

		protected abstract Guid NotificationToken { get; }

		protected NotificationLifetimeManagerBase(Lazy<INotificationTokensProvider> notificationTokensProvider, Lazy<IFittingSupport> fittingSupport, Lazy<IEventAggregator> eventAggregator, Lazy<INotificationService> notificationService)
		{
			this.notificationTokensProvider = notificationTokensProvider;
			this.fittingSupport = fittingSupport;
			this.eventAggregator = eventAggregator;
			this.notificationService = notificationService;
		}

		/// <summary>
		/// Virtual so subclasses can add subscriptions; an override that skips the base call also
		/// skips RegisterClosingEvents.
		/// </summary>
		public virtual void SubscribeToEvents()
		{
			RegisterClosingEvents();
		}

		protected abstract void RegisterClosingEvents();

		/// <summary>
		/// A null validateEvent accepts every event of the type; the handler runs on the main
		/// thread, and ShouldCloseNotification is checked at event time, not at subscription.
		/// </summary>
		protected void CloseIfNotRelevantOn<TEventType>(Func<TEventType, bool>? validateEvent = null) where TEventType : PhoenixEvent<TEventType>, new()
		{
			eventAggregator.Value.Subscribe<TEventType>(delegate (TEventType e)
			{
				if (validateEvent == null || validateEvent(e))
				{
					if (ShouldCloseNotification())
					{
						// NotificationToken is read when the event fires, so its value at that
						// moment is the one closed.
						notificationService.Value.CloseNotifications(new Guid[] { NotificationToken });
					}
				}
			}, EventThread.MainThread, true);
		}

		/// <summary>
		/// Unlike CloseIfNotRelevantOn, this closes without consulting ShouldCloseNotification.
		/// </summary>
		protected void CloseOn<TEventType>(Func<TEventType, bool>? validateEvent = null) where TEventType : PhoenixEvent<TEventType>, new()
		{
			eventAggregator.Value.Subscribe<TEventType>(delegate (TEventType e)
			{
				if (validateEvent == null || validateEvent(e))
				{
					notificationService.Value.CloseNotifications(new Guid[] { NotificationToken });
				}
			}, EventThread.MainThread, true);
		}

		protected void SubscribeToEvent<TEventType>(Action<TEventType> action) where TEventType : PhoenixEvent<TEventType>, new()
		{
			// Uses EventThread.Default rather than the main thread used by the two closing
			// helpers.
			eventAggregator.Value.Subscribe(action, EventThread.Default);
		}

		protected abstract bool ShouldCloseNotification();
	}
}
