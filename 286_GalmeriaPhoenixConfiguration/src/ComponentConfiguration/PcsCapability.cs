using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.Configuration.ComponentConfiguration
{
	/// <summary>
	/// Public fields rather than properties, so serializers that only handle properties will skip
	/// them.
	/// </summary>
	public class PcsCapability
	{
		/// <summary>
		/// The name the capability is registered and fetched under.
		/// </summary>
		public const string CapabilityName = "ProductConfigurationService";

		public string baseUrl;
		public string clientSecret;
	}
}
