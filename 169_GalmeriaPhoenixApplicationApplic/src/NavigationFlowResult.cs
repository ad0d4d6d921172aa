namespace Galmeria.Phoenix.Application.ApplicationCore
{
	/// <summary>
	/// The NavigationFlowController result.
	/// </summary>
	public enum NavigationFlowResult
	{
		/// <summary>
		/// The NavigationFlow has executed.
		/// </summary>
		Executed,

		/// <summary>
		/// The NavigationFlow has been cancelled.
		/// </summary>
		Cancelled,
		Success = 200,
	}
}
