/*
 * Outcomes of checking the input before an activation code is generated.
 */
namespace Galmeria.Phoenix.Configuration.PortfolioConfiguration
{
	public enum EncryptionResult
	{
		Success,
		FailureActivationStateInvalid,
		FailureFeatureStringInvalid
	}
}
