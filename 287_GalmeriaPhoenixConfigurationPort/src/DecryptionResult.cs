/*
 * Status codes telling where decoding an activation code stopped, or Success.
 */
namespace Galmeria.Phoenix.Configuration.PortfolioConfiguration
{
	public enum DecryptionResult
	{
		Success,
		FailureVersionMismatch,
		FailureActivationStateInvalid,
		FailureChecksumError,
		FailureContentError,
		FailureContentLength
	}
}
