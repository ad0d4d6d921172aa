/*
 * Chooses between two DataTemplates by asking a feature-toggle configuration whether FeatureName
 * is enabled. The parameterless constructor, which XAML uses, gets the configuration lazily from
 * LazyServiceLocator; the internal constructor takes it directly. It returns null unless the item
 * and all three properties are set, and it falls back to DefaultDataTemplate when the toggle is
 * off or no configuration is available.
 */
using Galmeria.Phoenix.Configuration.FeatureToggles;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI;

public class FeatureToggleSpecificDataTemplateSelector : DataTemplateSelector
{
    private readonly Lazy<IQueryFeatureTogglesConfiguration?> featureToggleConfiguration;

    public FeatureToggleSpecificDataTemplateSelector()
        : this(LazyServiceLocator.GetInstance<IQueryFeatureTogglesConfiguration>()) { }

    // For unittest purpoes.
    internal FeatureToggleSpecificDataTemplateSelector(Lazy<IQueryFeatureTogglesConfiguration?> featureToggleConfiguration)
    {
        this.featureToggleConfiguration = featureToggleConfiguration;
    }
    public DataTemplate? FeatureSpecificDataTemplate { get; set; }
    public DataTemplate? DefaultDataTemplate { get; set; }
    public FeatureName? FeatureName { get; set; }

    public override DataTemplate? SelectTemplate(object? item, DependencyObject? container)
    {
        if (item == null || FeatureSpecificDataTemplate == null || DefaultDataTemplate == null || FeatureName == null)
        {
            return null;
        }

        if (IsFeatureEnabled())
        {
            return FeatureSpecificDataTemplate;
        }

        return DefaultDataTemplate;
    }

    /// <summary>
    /// The Lazy is first resolved here, on the first selection. A null configuration yields false.
    /// FeatureName is never null here because SelectTemplate returns early otherwise, and the
    /// null-forgiving operator relies on that check coming first.
    /// </summary>
    private bool IsFeatureEnabled() => this.featureToggleConfiguration.Value?.IsEnabled(FeatureName!.Value) is true;
}
