/*
 * Moves the application to a given state and, optionally, a panel, then runs the caller's
 * callbacks. If the state and panel are already current, the callbacks run at once. Otherwise it
 * raises IsNavigatingToState, which subscribes to navigation changes. It also listens for the
 * can-deactivate result so it can give up if the active view refuses, and runs the "To_" command
 * for the state. Completion happens either right after the command, if navigation finished
 * synchronously, or in OnNavigationChanged. Both paths run onNavigationSuccessful and then
 * TryEnterPanel.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Notification
{
    [Export(new[]
	{
		typeof(INavigateToStateCommandWrapper)
	})]
	public class NavigateToStateCommandWrapper : INavigateToStateCommandWrapper
	{
		[ImportingFactory]
		public delegate INavigateToStateCommandWrapper Factory(string stateId, Action onNavigationSuccessful, string? panelId = null, Action? onTabSelectedSuccessful = null);

		// Lazy services are resolved on first use.
		private readonly Lazy<IEventAggregator> eventAggregator;
		private readonly Lazy<ICommandCatalog> commandCatalog;
		private readonly Lazy<INavigationControl> navigationControl;
		private readonly string stateId;
		private readonly string? panelId;
		private readonly Action? onTabSelectedSuccessful;
		private readonly Action onNavigationSuccessful;
		private bool isNavigatingToStateBackingValue;

		public bool IsNavigatingToState
		{
			get
			{
				return isNavigatingToStateBackingValue;
			}
			private set
			{
				// Subscribing and unsubscribing happen only when the flag actually changes, so
				// there is one navigation-changed subscription per navigation attempt.
				if (value != isNavigatingToStateBackingValue)
				{
					isNavigatingToStateBackingValue = value;
					if (value)
					{
						eventAggregator.Value.Subscribe<NavigationChangedEvent>(new Action<NavigationChangedEvent>(OnNavigationChanged), EventThread.Default);
					}
					else
					{
						eventAggregator.Value.Unsubscribe<NavigationChangedEvent>(new Action<NavigationChangedEvent>(OnNavigationChanged));
					}
				}
			}
		}

		[ImportingConstructor]
		public NavigateToStateCommandWrapper(string stateId, Action onNavigationSuccessful, string? panelId, Action? onTabSelectedSuccessful, Lazy<IEventAggregator> eventAggregator, Lazy<ICommandCatalog> commandCatalog, Lazy<INavigationControl> navigationControl)
		{
			this.eventAggregator = eventAggregator;
			this.commandCatalog = commandCatalog;
			this.navigationControl = navigationControl;
			this.stateId = stateId;
			this.panelId = panelId;
			this.onTabSelectedSuccessful = onTabSelectedSuccessful;
			this.onNavigationSuccessful = onNavigationSuccessful;
		}

		public void Execute()
		{
			NavigateToState();
		}

		private void NavigateToState()
		{
			// With no panelId, matching the state alone is enough; in this branch
			// onTabSelectedSuccessful runs whenever it was supplied.
			if (navigationControl.Value.Task == stateId && (panelId == null || navigationControl.Value.Panel == panelId))
			{
				onNavigationSuccessful();
				onTabSelectedSuccessful?.Invoke();
			}
			else
			{
				IsNavigatingToState = true;
				// Subscribed on the main thread before the command runs, so a refusal raised
				// during execution is seen.
				eventAggregator.Value.Subscribe<CanDeactivateActiveViewResultEvent>(new Action<CanDeactivateActiveViewResultEvent>(OnCanDeactivateActiveViewResult), EventThread.MainThread);
				((ICommand)commandCatalog.Value.GetCommand("To_" + stateId)).Execute(null);
				// Completes right away in case navigation finished synchronously;
				// otherwise OnNavigationChanged does.
				if (IsNavigatingToState && navigationControl.Value.Task == stateId)
				{
					IsNavigatingToState = false;
					onNavigationSuccessful();
					TryEnterPanel();
				}
			}
		}

		private void OnCanDeactivateActiveViewResult(CanDeactivateActiveViewResultEvent e)
		{
			// Results for other target states are ignored and keep this subscription alive.
			if (e.StatesToEnter.Contains(stateId))
			{
				eventAggregator.Value.Unsubscribe<CanDeactivateActiveViewResultEvent>(new Action<CanDeactivateActiveViewResultEvent>(OnCanDeactivateActiveViewResult));
				// A refusal clears the flag, which unsubscribes from navigation changes, so
				// neither callback runs.
				if (!e.CanDeactivateView)
				{
					IsNavigatingToState = false;
				}
			}
		}

		private void OnNavigationChanged(NavigationChangedEvent e)
		{
			// Only a change to the target state completes the navigation; other state changes are
			// ignored while waiting.
			if (IsNavigatingToState && e.Task == stateId)
			{
				IsNavigatingToState = false;
				onNavigationSuccessful();
				TryEnterPanel();
			}
		}

		private void TryEnterPanel()
		{
			// Returns when there is no panelId, when the current panel already equals panelId (the
			// double negative), or when no "SelectViewIn" + stateId + "View" command exists;
			// onTabSelectedSuccessful runs only after that command executes.
			if (panelId == null || !(navigationControl.Value.Panel != panelId) || !commandCatalog.Value.TryGetCommand("SelectViewIn" + stateId + "View", out var command))
			{
				return;
			}
			((ICommand)command).Execute(panelId);
			onTabSelectedSuccessful?.Invoke();
		}
	}
}
