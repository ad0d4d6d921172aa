/*
 * Holds what decoding an activation code yields, plus a status saying whether it succeeded.
 */
namespace Galmeria.Phoenix.Configuration.PortfolioConfiguration
{
	public class DecryptedActivationCode
	{
		/// <summary>
		/// Set to -1 until the version character has been read.
		/// </summary>
		public int Version { get; set; }

		public string FeatureString { get; set; }

		public DecryptionResult Result { get; set; }

		public ActivationAction Action { get; set; }
	}
}
