namespace Syrora.OneApp.Module.Contracts.Troubleshooting;

/// <summary>
///	Parameter to kick off a troubleshooting flow. Must be provided to the <see cref="TroubleshootingView"/>.
/// </summary>
public class TroubleshootingParameter
{
	public TroubleshootingParameter(
		TroubleshootingNotifications? notifications = null,
		TroubleshootingSolution       solution      = TroubleshootingSolution.PairingConnectivityIssues,
		bool                          shouldShowConnectionMessagesAlertBar = true
	)
	{
		// A null argument becomes an instance whose callbacks are all null, so Notifications
		// itself is never null.
		Notifications                        = notifications ?? new TroubleshootingNotifications();
		Solution                             = solution;
		ShouldShowConnectionMessagesAlertBar = shouldShowConnectionMessagesAlertBar;
	}

	/// <summary>
	/// Use this to check what happened after the troubleshooting view is closed.
	/// </summary>
	public TroubleshootingNotifications Notifications { get; }

	/// <summary>
	/// Controls which solution to start in.
	/// </summary>
	public TroubleshootingSolution Solution { get; }

	/// <summary>
	/// Controls if the alert should be shown.
	/// </summary>
	public bool ShouldShowConnectionMessagesAlertBar { get; }
}

public class TroubleshootingParameter<T> : TroubleshootingParameter
{
	/// <summary>
	/// This constructor has no alert-bar argument and always passes true, so the connection
	/// messages alert bar is always shown here.
	/// </summary>
	public TroubleshootingParameter(
		T                           navigationData,
		TroubleshootingNotifications? notifications = null,
		TroubleshootingSolution       solution      = TroubleshootingSolution.PairingConnectivityIssues
	) : base(notifications, solution, true)
	{
		// NavigationData is stored as given, with no null substitution.
		NavigationData = navigationData;
	}

	/// <summary>
	/// Use this to check if the user navigated to Contact Support
	/// </summary>
	public T NavigationData { get; }
}
