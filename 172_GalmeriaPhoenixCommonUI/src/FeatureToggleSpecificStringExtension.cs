/*
 * Markup extension that returns the string for FeatureSpecificResourceKey when the named feature
 * toggle is enabled, and otherwise the base resource key.
 */
using System;
using System.Windows.Markup;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI;

public class FeatureToggleSpecificStringExtension : PhoenixStringExtension
{
    private readonly Lazy<IQueryFeatureTogglesConfiguration> featureToggleConfiguration;

    public FeatureName? FeatureName { get; set; }
    public object FeatureSpecificResourceKey { get; set; }

    /// <summary>
    /// Resolves the configuration lazily through the service locator. The internal constructor lets
    /// a caller pass its own Lazy.
    /// </summary>
    public FeatureToggleSpecificStringExtension() : this(LazyServiceLocator.GetInstance<IQueryFeatureTogglesConfiguration>())
    {
    }

    internal FeatureToggleSpecificStringExtension(Lazy<IQueryFeatureTogglesConfiguration> featureToggleConfiguration)
    {
        this.featureToggleConfiguration = featureToggleConfiguration;
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        if (FeatureName != null && FeatureSpecificResourceKey != null && IsFeatureEnabled())
        {
            // Replaces ResourceKey itself, so the base extension looks up the feature-specific
            // key.
            ResourceKey = FeatureSpecificResourceKey;
        }

        return base.ProvideValue(serviceProvider);
    }

    private bool IsFeatureEnabled()
    {
        // Reads the configuration only now. A null configuration counts as disabled.
        return featureToggleConfiguration.Value?.IsEnabled(FeatureName.Value) == true;
    }
}
