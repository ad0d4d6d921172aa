/*
 * Keeps each dialog's command actions under its view name and has the view controller activate
 * that view with the given state. An entry stays until a ViewDeactivatedEvent carries the same
 * view name, so GetActiveDialogs lists the dialogs shown and not yet deactivated; every access to
 * the map, including the event handler's, locks on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// Shows a dialog as the view of its name, with the state given; a dialog is active until its view is deactivated.
/// </summary>
[Export(typeof(IDialogService), IsSingleton = true)]
public class DialogService : IDialogService
{
	private readonly Lazy<IViewController> viewController;
	private readonly Dictionary<string, IDictionary<string, Action>> activeDialogs = new Dictionary<string, IDictionary<string, Action>>();

	[ImportingConstructor]
	public DialogService(Lazy<IViewController> viewController, IEventAggregator eventAggregator)
	{
		this.viewController = viewController;
		eventAggregator.Subscribe<ViewDeactivatedEvent>(e =>
		{
			lock (activeDialogs)
			{
				activeDialogs.Remove(e.ViewName);
			}
		});
	}

	public void ShowDialogWithCommands(string viewName, string headerKey, string contentKey, string severity, string helpId, IDictionary<string, Action> actions, string defaultActionId, object state)
	{
		lock (activeDialogs)
		{
			// Showing the same view name again replaces its earlier actions instead of adding a
			// second entry.
			activeDialogs[viewName] = actions;
		}

		viewController.Value.ActivateView(viewName, null, state);
	}

	public IReadOnlyCollection<string> GetActiveDialogs()
	{
		lock (activeDialogs)
		{
			// A copy is returned so callers can enumerate it after the lock is released.
			return activeDialogs.Keys.ToList();
		}
	}
}
