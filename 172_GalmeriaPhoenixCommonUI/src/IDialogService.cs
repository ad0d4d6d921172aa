using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// Shows dialog views with the actions their buttons run, keyed by the button's id.
/// </summary>
public interface IDialogService
{
	void ShowDialogWithCommands(string viewName, string headerKey, string contentKey, string severity, string helpId, IDictionary<string, Action> actions, string defaultActionId, object state);

	/// <summary>
	/// The view names of the dialogs shown and not yet closed.
	/// </summary>
	IReadOnlyCollection<string> GetActiveDialogs();
}
