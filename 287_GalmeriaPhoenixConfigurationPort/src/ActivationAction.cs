namespace Galmeria.Phoenix.Configuration.PortfolioConfiguration
{
	/// <summary>
	/// Represents all possible actions for an activation code.
	/// </summary>
	public enum ActivationAction
	{
		Activate = 0,
		Deactivate = 1,
		Invalid = 2
	}
}
