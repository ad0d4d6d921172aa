namespace Syrora.OneApp.Module.Contracts.ReusableBlocks;

/// <summary>
///	Parameter to kick off the consumer support page.
/// </summary>
public class ConsumerSupportNavigationParameter
{
	public ConsumerSupportNavigationParameter(
		bool   shouldShowConnectionMessagesAlertBar = true,
		string email                                = ""
	)
	{
		// Email defaults to an empty string rather than null when the caller omits it.
		Email                                = email;
		ShouldShowConnectionMessagesAlertBar = shouldShowConnectionMessagesAlertBar;
	}

	/// <summary>
	/// Email of the user to be sent along support session
	/// </summary>
	public string Email { get; }

	/// <summary>
	/// Controls if the alert should be shown.
	/// </summary>
	public bool ShouldShowConnectionMessagesAlertBar { get; }
}
