/*
 * Pairs a generated activation code with the status of generating it.
 */
namespace Galmeria.Phoenix.Configuration.PortfolioConfiguration
{
	public class EncryptedActivationCode
	{
		/// <summary>
		/// Empty whenever Result is not Success.
		/// </summary>
		public string ActivationCode { get; set; }

		public EncryptionResult Result { get; set; }
	}
}
