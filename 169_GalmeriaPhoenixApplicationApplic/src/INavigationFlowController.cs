namespace Galmeria.Phoenix.Application.ApplicationCore
{

	/// <summary>
	/// Interface to request navigation flow actions.
	/// </summary>
	public interface INavigationFlowController
	{
		/// <summary>
		/// Executes the specified actions.
		/// </summary>
		/// <param name="actions">The actions.</param>
		/// <returns></returns>
		NavigationFlowResult Execute(NavigationFlowAction[] actions);
	}
}
