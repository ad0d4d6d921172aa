/*
 * Chooses between two Styles by asking a feature-toggle configuration whether FeatureName is
 * enabled. The logic matches the data-template version: a lazily located configuration, or one
 * injected for tests, and null unless the item, both styles and FeatureName are set.
 */
using Galmeria.Phoenix.Configuration.FeatureToggles;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI;

public class FeatureToggleSpecificStyleSelector : StyleSelector
{
    private readonly Lazy<IQueryFeatureTogglesConfiguration?> featureToggleConfiguration;

    public FeatureToggleSpecificStyleSelector()
   : this(LazyServiceLocator.GetInstance<IQueryFeatureTogglesConfiguration>()) { }

    // For unittest purpoes.
    internal FeatureToggleSpecificStyleSelector(Lazy<IQueryFeatureTogglesConfiguration?> featureToggleConfiguration)
    {
        this.featureToggleConfiguration = featureToggleConfiguration;
    }
    public Style? FeatureSpecificStyle { get; set; }
    public Style? DefaultStyle { get; set; }
    public FeatureName? FeatureName { get; set; }

    public override Style? SelectStyle(object? item, DependencyObject? container)
    {
        if (item == null || FeatureSpecificStyle == null || DefaultStyle == null || FeatureName == null)
        {
            return null;
        }

        if (IsFeatureEnabled())
        {
            return FeatureSpecificStyle;
        }

        return DefaultStyle;
    }

    /// <summary>
    /// A missing configuration counts as disabled, so DefaultStyle is used; FeatureName was checked
    /// for null by SelectStyle first.
    /// </summary>
    private bool IsFeatureEnabled() => this.featureToggleConfiguration.Value?.IsEnabled(FeatureName!.Value) is true;
}
