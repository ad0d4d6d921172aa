/*
 * Declares one check of whether the given FeatureName toggle is enabled.
 */
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.Configuration.FeatureToggles
{
	public interface IQueryFeatureTogglesConfiguration
	{
		bool IsEnabled(FeatureName featureName);
	}
}
