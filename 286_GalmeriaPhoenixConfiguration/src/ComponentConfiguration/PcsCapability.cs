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
		public string baseUrl;
		public string clientSecret;
	}
}
